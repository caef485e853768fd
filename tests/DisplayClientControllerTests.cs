/*
 * Checks DisplayClientController by building it on the stub control and reading back the control's
 * layer list, mouse bindings and hot keys. xUnit creates a new class instance for each test, so
 * each test starts from an empty control. The tests cover the constructor's four-layer stack and
 * bindings, which images are shown, annotation with a shadow, ClearAll replacing the layers, and
 * repeated Dispose.
 */
namespace AutoFocusConfigurator.Tests
{
    using System.Drawing;
    using Fei.Imaging;
    using Fei.Imaging.DisplayClient;
    using Xunit;

    public class DisplayClientControllerTests
    {
        private readonly DisplayClientControl _control = new DisplayClientControl();

        [Fact]
        public void SetsUpLayersAndBindings()
        {
            // The constructor alone must fill the control, so the controller instance is
            // discarded.
            new DisplayClientController(_control);

            // Assert.Collection also fixes the order: image, zoom, LUT, then annotations. The
            // indexes 0 to 3 used throughout these tests rely on it.
            Assert.Collection(_control.Layers,
                layer => Assert.IsType<RawImageLayer>(layer),
                layer => Assert.Equal(1.0, Assert.IsType<ZoomLayer>(layer).AspectRatio),
                layer => Assert.Same(_control.Layers[0], Assert.IsType<ImageLUTLayer>(layer).ConnectedTo),
                layer =>
                {
                    var annotations = Assert.IsType<SimpleGraphicsLayer>(layer);
                    Assert.Equal(8, annotations.FontSize);
                    Assert.True(annotations.Hidden);
                    Assert.Empty(annotations.Texts);
                });
            Layer zoom = _control.Layers[1], lut = _control.Layers[2];
            // The count rules out extra bindings. Middle with Shift | Control is a separate key
            // from Middle alone, so both LUT functions coexist.
            Assert.Equal(4, _control.MouseBindings.Count);
            Assert.Equal((zoom, "ZoomIn"), _control.MouseBindings[(MouseButtons.Left, MouseModifiers.None)]);
            Assert.Equal((zoom, "Drag"), _control.MouseBindings[(MouseButtons.Right, MouseModifiers.Control)]);
            Assert.Equal((lut, "SetLUT"), _control.MouseBindings[(MouseButtons.Middle, MouseModifiers.None)]);
            Assert.Equal((lut, "SetLUTFine"),
                _control.MouseBindings[(MouseButtons.Middle, MouseModifiers.Shift | MouseModifiers.Control)]);
            Assert.Equal(2, _control.HotKeys.Count);
            Assert.Equal((zoom, "Reset"), _control.HotKeys["Z"]);
            Assert.Equal((lut, "ApplyDefaults"), _control.HotKeys["L"]);
        }

        [Fact]
        public void ShowsOnlyEncodingsItKnowsAndClearsForNull()
        {
            var controller = new DisplayClientController(_control);
            var image = new RawImage(RawImage.Encoding.uint16);

            controller.ShowImage(image);
            Assert.Same(image, ((RawImageLayer)_control.Layers[0]).Image);

            // An rgb24 image is expected to be ignored, leaving the earlier uint16 image in place
            // rather than replacing or clearing it.
            controller.ShowImage(new RawImage(RawImage.Encoding.rgb24));
            Assert.Same(image, controller.RawImage);

            // Null, unlike an unsupported encoding, clears the current image.
            controller.ShowImage(null);
            Assert.Null(controller.RawImage);
        }

        [Fact]
        public void AnnotatesOverAShadowAndShowsTheLayer()
        {
            var controller = new DisplayClientController(_control);
            controller.AnnotationColor = Color.Yellow;

            controller.Annotate(5, 7, "focus");

            var annotations = (SimpleGraphicsLayer)_control.Layers[3];
            // The order of the expected list matters. The shadow is drawn first at (x + 1, y + 1)
            // in black, giving (6, 8) for (5, 7), and the text then goes on top at (5, 7) in
            // AnnotationColor. Since the stub's Text records the current LineColor, the controller
            // must change LineColor between the two calls.
            Assert.Equal(new[] { (6, 8, "focus", Color.Black), (5, 7, "focus", Color.Yellow) }, annotations.Texts);
            Assert.False(annotations.Hidden);
        }

        [Fact]
        public void ClearAllResetsZoomAndReplacesAndRebindsTheLayers()
        {
            var controller = new DisplayClientController(_control);
            controller.Annotate(1, 1, "old");
            // The array is a snapshot, needed because ClearAll changes the same Layers list in
            // place.
            var oldLayers = _control.Layers.ToArray();

            controller.ClearAll();

            Assert.True(((ZoomLayer)oldLayers[1]).WasReset);
            // The old LUT layer must be disconnected from the old image layer.
            Assert.Null(((ImageLUTLayer)oldLayers[2]).ConnectedTo);
            Assert.Equal(4, _control.Layers.Count);
            // ClearAll must add new layer instances rather than re-adding the old ones.
            Assert.All(oldLayers, layer => Assert.DoesNotContain(layer, _control.Layers));
            Assert.Same(_control.Layers[0], ((ImageLUTLayer)_control.Layers[2]).ConnectedTo);
            var annotations = (SimpleGraphicsLayer)_control.Layers[3];
            Assert.True(annotations.Hidden);
            Assert.Empty(annotations.Texts);
            // Every binding must point at a layer now on the control, so bindings left on the
            // removed layers fail here.
            Assert.All(_control.MouseBindings.Values, binding => Assert.Contains(binding.Layer, _control.Layers));
            Assert.All(_control.HotKeys.Values, binding => Assert.Contains(binding.Layer, _control.Layers));
        }

        [Fact]
        public void DisposeRemovesAndDisposesTheLayersOnce()
        {
            var controller = new DisplayClientController(_control);
            var layers = _control.Layers.ToArray();

            controller.Dispose();
            // The second call checks that a repeated Dispose does not throw.
            controller.Dispose();

            Assert.Empty(_control.Layers);
            Assert.All(layers, layer => Assert.True(layer.IsDisposed));
        }
    }
}
