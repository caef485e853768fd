// Stand-in for the display control's imaging library (Fei.Imaging.DisplayClient): the control and
// its layers render nothing; they keep what the controller hands them, for a caller to read.
namespace Fei.Imaging.DisplayClient
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    public enum MouseButtons { Left, Right, Middle }

    [Flags]
    public enum MouseModifiers { None = 0, Shift = 1, Control = 2 }

    public abstract class Layer : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    public class DisplayClientControl
    {
        public List<Layer> Layers { get; } = new List<Layer>();
        public Dictionary<(MouseButtons, MouseModifiers), (Layer Layer, string Function)> MouseBindings { get; } =
            new Dictionary<(MouseButtons, MouseModifiers), (Layer Layer, string Function)>();
        public Dictionary<string, (Layer Layer, string Function)> HotKeys { get; } =
            new Dictionary<string, (Layer Layer, string Function)>();

        public void Add(Layer layer)
        {
            Layers.Add(layer);
        }

        public void Remove(Layer layer)
        {
            Layers.Remove(layer);
        }

        public void BindMouse(Layer layer, string function, MouseButtons button,
            MouseModifiers modifiers = MouseModifiers.None)
        {
            MouseBindings[(button, modifiers)] = (layer, function);
        }

        public void SetHotKey(string key, Layer layer, string function)
        {
            HotKeys[key] = (layer, function);
        }
    }

    public class RawImageLayer : Layer
    {
        public RawImage Image { get; set; }
    }

    public class ZoomLayer : Layer
    {
        public static class Functions
        {
            public const string ZoomIn = "ZoomIn";
            public const string Drag = "Drag";
        }

        public double AspectRatio { get; set; }
        public bool WasReset { get; private set; }

        public void Reset()
        {
            WasReset = true;
        }
    }

    public class ImageLUTLayer : Layer
    {
        public static class Functions
        {
            public const string SetLUT = "SetLUT";
            public const string SetLUTFine = "SetLUTFine";
        }

        public RawImageLayer ConnectedTo { get; private set; }

        public void Connect(RawImageLayer imageLayer)
        {
            ConnectedTo = imageLayer;
        }

        public void Disconnect(RawImageLayer imageLayer)
        {
            if (ConnectedTo == imageLayer)
            {
                ConnectedTo = null;
            }
        }
    }

    public class SimpleGraphicsLayer : Layer
    {
        public int FontSize { get; set; }
        public bool Hidden { get; set; }
        public Color LineColor { get; set; }
        public List<(int X, int Y, string Text, Color Color)> Texts { get; } =
            new List<(int X, int Y, string Text, Color Color)>();

        public void Clear()
        {
            Texts.Clear();
        }

        public void Text(int x, int y, string text)
        {
            Texts.Add((x, y, text, LineColor));
        }
    }
}
