// Sets up a display on the stand-in control, shows an 8-bit image, annotates each argument,
// clears all and releases, printing what the control and its layers hold after each step.
using System;
using AutoFocusConfigurator;
using Fei.Imaging;
using Fei.Imaging.DisplayClient;

// Print reads the control directly rather than the controller, so each dump shows what the
// controller actually left on the control, including bindings that may point at layers it has
// since removed.
var control = new DisplayClientControl();
var controller = new DisplayClientController(control);
controller.ShowImage(new RawImage(RawImage.Encoding.uint8));
for (int i = 0; i < args.Length; i++)
{
    // The y coordinate steps by 12 per argument so each argument gets its own line: args[0] lands
    // at (10, 10), args[1] at (10, 22) and args[2] at (10, 34).
    controller.Annotate(10, 10 + 12 * i, args[i]);
}
Print("after set up, show image and annotate");
controller.ClearAll();
Print("after ClearAll");
// Dispose comes after the last Print because Print walks control.Layers; the controller's tests
// expect that list to be empty afterwards, so the next line should print 0.
controller.Dispose();
Console.WriteLine($"layers after Dispose: {control.Layers.Count}");

void Print(string title)
{
    Console.WriteLine(title + ":");
    foreach (var layer in control.Layers)
    {
        // The image case falls back to "nothing" when the image layer holds no image. Any Layer
        // subclass not listed prints its type name.
        Console.WriteLine($"  {At(layer)}: " + layer switch
        {
            RawImageLayer image => $"image, showing {image.Image?.Descriptor.Encoding.ToString() ?? "nothing"}",
            ZoomLayer zoom => $"zoom, aspect ratio {zoom.AspectRatio}",
            ImageLUTLayer lut => $"LUT, connected to {At(lut.ConnectedTo)}",
            SimpleGraphicsLayer graphics => $"annotation, font size {graphics.FontSize}, hidden {graphics.Hidden}",
            _ => layer.GetType().Name,
        });
        if (layer is SimpleGraphicsLayer annotations)
        {
            foreach (var text in annotations.Texts)
            {
                Console.WriteLine($"    text \"{text.Text}\" at ({text.X}, {text.Y}) in {text.Color.Name}");
            }
        }
    }
    foreach (var binding in control.MouseBindings)
    {
        Console.WriteLine($"  mouse {binding.Key}: {binding.Value.Function} on {At(binding.Value.Layer)}");
    }
    foreach (var hotKey in control.HotKeys)
    {
        Console.WriteLine($"  key {hotKey.Key}: {hotKey.Value.Function} on {At(hotKey.Value.Layer)}");
    }
}

// Membership is checked first because IndexOf would give -1 for a removed layer. A binding or LUT
// connection left pointing at a layer replaced by ClearAll therefore prints as not on the control.
string At(Layer layer) =>
    control.Layers.Contains(layer) ? $"layer {control.Layers.IndexOf(layer)}" : "a layer not on the control";
