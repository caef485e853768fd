// Stand-in for the display control's imaging library (Fei.Imaging): the image types that the
// controller hands to the display, holding only their encoding.
namespace Fei.Imaging
{
    public class RawImage
    {
        public enum Encoding { None, uint8, uint16, floatIEEE, rgb24 }

        public RawImage(Encoding encoding)
        {
            Descriptor = new ImageDescriptor { Encoding = encoding };
        }

        public ImageDescriptor Descriptor { get; }
    }

    public class ImageDescriptor
    {
        public RawImage.Encoding Encoding { get; set; }
    }

    public class RIPL
    {
    }
}
