using System.Windows.Controls;

using System.IO;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;

namespace BidentifieR100
{
    internal static class BitmapHelpers
    {

        /// <summary>
        /// Converts a GDI+ bitmap to a WPF image by round-tripping through a BMP stream.
        /// </summary>
        public static BitmapImage ToBitmapImage(this System.Drawing.Bitmap bitmap)
        {
            BitmapImage bitmapImage = new BitmapImage();

            bitmapImage.BeginInit();
            // The stream is not disposed because StreamSource reads it at EndInit; closing it
            // earlier would leave the image empty.
            MemoryStream memoryStream = new MemoryStream();
            // Save to a memory stream...
            bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
            // Rewind the stream...
            memoryStream.Seek(0, SeekOrigin.Begin);
            // Tell the WPF image to use this stream...
            bitmapImage.StreamSource = memoryStream;
            bitmapImage.EndInit();
            return bitmapImage;
        }
    }
}
