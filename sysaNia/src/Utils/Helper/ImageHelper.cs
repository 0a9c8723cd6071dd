/*
 * Turns stored picture bytes into frozen WPF bitmaps, stretches them to an exact pixel size and
 * encodes them back to PNG bytes, so a picture can go from bytes to the UI and back.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace sysaNia.Utils.Helper
{
    /// <summary>
    /// Decodes, resizes and encodes the product pictures with WPF imaging.
    /// </summary>
    public static class ImageHelper
    {
        public static BitmapSource FromBytes(byte[] data)
        {
            using MemoryStream ms = new MemoryStream(data);
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // OnLoad decodes the whole picture during EndInit, so the stream can be disposed when
            // the method returns.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = ms;
            image.EndInit();
            image.Freeze();
            return image;
        }

        public static BitmapSource Resize(BitmapSource image, int width, int height)
        {
            // Each axis scales on its own: 800×600 to 200×200 gives factors 0.25 and 0.333, so the
            // aspect ratio is not kept.
            TransformedBitmap resized = new TransformedBitmap(image, new ScaleTransform((double)width / image.PixelWidth, (double)height / image.PixelHeight));
            resized.Freeze();
            return resized;
        }

        public static byte[] ToBytes(this BitmapSource image)
        {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using MemoryStream ms = new MemoryStream();
            encoder.Save(ms);
            return ms.ToArray();
        }
    }
}
