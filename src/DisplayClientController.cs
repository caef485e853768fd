/*
 * Shows raw images in a display-client control through a stack of four layers (raw image, zoom,
 * lookup table and text annotation) and binds mouse buttons and hotkeys to the zoom and
 * lookup-table layers. The constructor builds the layers and then their bindings. ShowImage and
 * the RawImage property put an image on the image layer, which the lookup-table layer is connected
 * to. Annotate writes shadowed text onto a graphics layer that stays hidden until first used.
 * ClearAll tears the layers down and rebuilds them, while Dispose removes and disposes them
 * without rebuilding.
 */
namespace AutoFocusConfigurator
{    
    using System;
    using System.Drawing;
    using Fei.Imaging;
    using Fei.Imaging.DisplayClient;
    
    public class DisplayClientController : IDisposable  
    {  
        /// <summary>
        /// Receives every layer in the order InitLayers adds them; Dispose removes layers from it
        /// but never disposes the control itself.
        /// </summary>
        private DisplayClientControl _axLayerManager; 
        private RawImageLayer _imageLayer;
        private ZoomLayer _zoomLayer;
        private ImageLUTLayer _LUTLayer;
        private SimpleGraphicsLayer _annotationLayer;
        private RIPL _ripl;
        /// <summary>
        /// Keeps the layer cleanup in Dispose from running more than once.
        /// </summary>
        private bool _isDisposed = false;
        private Rectangle _roi = Rectangle.Empty;
        /// <summary>
        /// Read only when Annotate draws, so a change affects later annotations, not text already
        /// drawn.
        /// </summary>
        private Color _annotationColor = Color.Cyan;  
        /// <summary>
        /// InitLayers must run before InitMouseButtonsAndKeys, because the bindings pass the layer
        /// fields, which are null until the layers exist.
        /// </summary>
        public DisplayClientController(DisplayClientControl axLayerManager)
        {
            _axLayerManager = axLayerManager;
            InitLayers();
            InitMouseButtonsAndKeys();
        }

        #region Private Methods
        /// <summary>
        /// The layers are added bottom to top: image, zoom, lookup table, annotation. The
        /// lookup-table layer is connected to the image layer so its adjustments act on that
        /// layer's image. The annotation layer starts cleared and hidden until Annotate reveals it.
        /// </summary>
        private void InitLayers()
        {
            _imageLayer = new RawImageLayer();
            _axLayerManager.Add(_imageLayer);

            _zoomLayer = new ZoomLayer();
            _zoomLayer.AspectRatio = 1.0;
            _axLayerManager.Add(_zoomLayer);

            _LUTLayer = new ImageLUTLayer();
            _LUTLayer.Connect(_imageLayer);
            _axLayerManager.Add(_LUTLayer);

            _annotationLayer = new SimpleGraphicsLayer();
            _annotationLayer.FontSize = 8;
            _annotationLayer.Hidden = true;
            _annotationLayer.Clear();
            _axLayerManager.Add(_annotationLayer);
        }

        private void InitMouseButtonsAndKeys()
        {  
            // Bind ZoomIn to the left mouse button  
            _axLayerManager.BindMouse(_zoomLayer, ZoomLayer.Functions.ZoomIn, MouseButtons.Left);  

            // Bind Drag to Ctrl+right mouse button  
            _axLayerManager.BindMouse(_zoomLayer, ZoomLayer.Functions.Drag, MouseButtons.Right, 
                MouseModifiers.Control);  

            // Bind a hotkey to Zoom layer reset  
            _axLayerManager.SetHotKey("Z", _zoomLayer, "Reset");  

            // Bind SetLUT to the middle mouse button  
            _axLayerManager.BindMouse(_LUTLayer, ImageLUTLayer.Functions.SetLUT, MouseButtons.Middle);  

            // Bind SetLUTFine to Ctrl+Shift+middle mouse button  
            _axLayerManager.BindMouse(_LUTLayer, ImageLUTLayer.Functions.SetLUTFine, MouseButtons.Middle, 
                MouseModifiers.Shift | MouseModifiers.Control);  

            // Bind a hotkey to apply the display adjustments to the current image  
            _axLayerManager.SetHotKey("L", _LUTLayer, "ApplyDefaults");  
        }
        #endregion

        #region IDisposable member

        ~DisplayClientController()  
        {  
            Dispose(false);  
        }  

        public void Dispose()  
        {  
            Dispose(true);  
            GC.SuppressFinalize(this);  
        }  

        /// <summary>
        /// Called with true from Dispose, it removes the layers from the control before disposing
        /// them. Called with false from the finalizer, it touches no other objects, since they may
        /// already have been finalized.
        /// </summary>
        protected virtual void Dispose(bool disposing)  
        {  
            if (!_isDisposed)  
            {  
                if (disposing)  
                {  
                    //remove layers   
                    _axLayerManager.Remove(_LUTLayer);   
                    _axLayerManager.Remove(_zoomLayer);   
                    _axLayerManager.Remove(_imageLayer); 
                    _axLayerManager.Remove(_annotationLayer);

                    //dispose layers  
                    _LUTLayer.Dispose();   
                    _zoomLayer.Dispose();  
                    _imageLayer.Dispose(); 
                    _annotationLayer.Dispose();

                    _LUTLayer = null;   
                    _zoomLayer = null;   
                    _imageLayer = null;  
                    _annotationLayer = null;
                }  
            }  
            // Set outside the disposing branch, so a finalizer run also marks the instance as
            // disposed.
            _isDisposed = true;    
        }   
        #endregion 

        /// <summary>
        /// The setter assigns straight to the layer, without the encoding check that ShowImage
        /// applies.
        /// </summary>
        public RawImage RawImage 
        { 
            get
            {
                return _imageLayer.Image; 
            }
            set 
            {
                _imageLayer.Image = value; 
            }
        }

        public Color AnnotationColor   
        {   
            get
            {
                return _annotationColor;
            }
            set
            {
                _annotationColor = value;
            }
        }

        /// <summary>
        /// Creates the instance lazily on the first read and reuses it afterwards.
        /// </summary>
        private RIPL Ripl
        {
            get 
            {
                if (_ripl == null)
                {
                    _ripl = new RIPL();
                }
                return _ripl;
            } 
        }

        /// <summary>
        /// A null image clears the layer. Only the encodings None, uint8, uint16 and floatIEEE are
        /// shown. For example, after a uint16 image is shown, passing an image with any other
        /// encoding leaves that uint16 image on screen.
        /// </summary>
        public void ShowImage(RawImage rawImage)
        {
            if( rawImage == null )
            {
                _imageLayer.Image = null;
                return;
            }

            switch (rawImage.Descriptor.Encoding)
            {
                case RawImage.Encoding.None:
                case RawImage.Encoding.uint8:
                case RawImage.Encoding.uint16:
                case RawImage.Encoding.floatIEEE:
                    _imageLayer.Image = rawImage;
                    break;
                default:
                    // dont know how to show the image
                    break;

            }  
        }

        /// <summary>
        /// The zoom is reset and the lookup-table layer disconnected from the image layer before
        /// any layer is removed or disposed.
        /// </summary>
        public void ClearAll()
        {   
            _zoomLayer.Reset();

            _LUTLayer.Disconnect(_imageLayer);
            _axLayerManager.Remove(_LUTLayer);  
            _axLayerManager.Remove(_zoomLayer);
            _axLayerManager.Remove(_imageLayer);
            _axLayerManager.Remove(_annotationLayer);
            _LUTLayer.Dispose();
            _zoomLayer.Dispose();
            _imageLayer.Dispose();
            _annotationLayer.Dispose();
            _imageLayer = null;
            _zoomLayer = null;
            _LUTLayer = null;
            _annotationLayer = null;

            // Rebuilding the layers keeps every field non-null after a clear, so later calls such
            // as ShowImage and Annotate still work; the mouse and key bindings are set again on the
            // new layers.
            InitLayers();
            InitMouseButtonsAndKeys();
        }

        /// <summary>
        /// Draws with the current AnnotationColor and a black shadow, then unhides the layer that
        /// InitLayers left hidden.
        /// </summary>
        public void Annotate(int x, int y, string text)
        {
            DrawShadowedText(_annotationLayer, x, y, text, _annotationColor, Color.Black);
            _annotationLayer.Hidden = false;
        }

        /// <summary>
        /// The shadow is drawn first, one pixel down and right, so the main text lands on top of
        /// it. For example, text at (10, 20) gets its shadow at (11, 21). LineColor is set before
        /// each Text call because the colour is state kept on the layer.
        /// </summary>
        private static void DrawShadowedText(SimpleGraphicsLayer layerToDrawOn, int coordX, int coordY, 
            string text, Color textColor, Color shadowColor)
        {
            layerToDrawOn.LineColor = shadowColor;
            layerToDrawOn.Text(coordX + 1, coordY + 1, text);
            layerToDrawOn.LineColor = textColor;
            layerToDrawOn.Text(coordX, coordY, text);
        }
    }
}
