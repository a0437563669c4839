using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Jalsafen.Client.Deployment.Application
{
    /// <summary>
    /// Helpers shared by the views.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Converts a System.Drawing bitmap to a WPF image source; null for a null bitmap.
        /// </summary>
        public static ImageSource Bitmap2BitmapImage(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }

            using (MemoryStream stream = new MemoryStream())
            {
                // PNG keeps the transparency that MakeTransparent gives the bitmap.
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }

        /// <summary>
        /// The white label as MaintenanceView shows it: the BgZenmebex background, where the image
        /// converts, and white text.
        /// </summary>
        internal static void ApplyWhiteLabel(Shell parentForm, string whiteLabel, params TextBlock[] texts)
        {
            if (!string.IsNullOrEmpty(whiteLabel) && whiteLabel.ToUpper() == "ZENMEBEX")
            {
                ImageSource image = Bitmap2BitmapImage(WhiteLabelResources.GetImage("BgZenmebex") as Bitmap);
                if (image != null)
                    parentForm.Background = new ImageBrush(image);

                foreach (TextBlock text in texts)
                    text.Foreground = new SolidColorBrush(Colors.White);
            }
        }
    }
}
