using System.Drawing;
using System.IO;
using System.Resources;

namespace Jalsafen.Client.Deployment.Application
{
    /// <summary>
    /// Strings and images that the assembly carries.
    /// </summary>
    public static class Resources
    {
        private static readonly ResourceManager m_strings = new ResourceManager("Jalsafen.Client.Deployment.Strings", typeof(Resources).Assembly);

        /// <summary>
        /// The string of that name, or null when the assembly holds none.
        /// </summary>
        public static string GetString(string name)
        {
            return m_strings.GetString(name);
        }

        /// <summary>
        /// The image embedded under that name, or null when the assembly holds none.
        /// </summary>
        public static Image GetImage(string name)
        {
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream(name))
            {
                if (stream == null)
                {
                    return null;
                }
                // Copied, so that the image outlives the stream it was read from.
                using (Image image = Image.FromStream(stream))
                {
                    return new Bitmap(image);
                }
            }
        }
    }

    /// <summary>
    /// The white-label images that the assembly carries: backgrounds and the logos that the
    /// settings name.
    /// </summary>
    public static class WhiteLabelResources
    {
        /// <summary>
        /// The white-label image of that name, or null when the assembly holds none.
        /// </summary>
        public static Image GetImage(string name)
        {
            return Resources.GetImage("WhiteLabel." + name);
        }
    }
}
