using System.Drawing;
using VisUIDC;

namespace ManagedBase
{
    public partial class ImageLoader
    {
        /// <summary>
        /// Both helpers forward to the overloads taking an extra int, always passing -1.
        /// </summary>
        public static Image LoadImage(string filename, out string info)
        {
            return LoadImage(filename, out info, -1);
        }

        public static Image LoadAlphaMap(string filename)
        {
            return LoadAlphaMap(filename, -1);
        }

        /// <summary>
        /// Loads the file with its size and pixel format in info. A missing or unreadable file
        /// throws as Image.FromFile does.
        /// </summary>
        public static Image LoadImage(string filename, out string info, int iReserved)
        {
            Image image = Image.FromFile(filename);
            info = image.Width + "x" + image.Height + ", " + image.PixelFormat;
            return image;
        }

        /// <summary>
        /// The image as one grey channel: its alpha where it has one, else its brightness.
        /// </summary>
        public static Image LoadAlphaMap(string filename, int iReserved)
        {
            using (Bitmap source = new Bitmap(filename))
            {
                bool bHasAlpha = Image.IsAlphaPixelFormat(source.PixelFormat) || (source.Flags & (int)System.Drawing.Imaging.ImageFlags.HasAlpha) != 0;
                Bitmap alphaMap = new Bitmap(source.Width, source.Height);
                for (int y = 0; y < source.Height; y++)
                {
                    for (int x = 0; x < source.Width; x++)
                    {
                        Color c = source.GetPixel(x, y);
                        int v = bHasAlpha ? c.A : (int)(c.GetBrightness() * 255.0f + 0.5f);
                        alphaMap.SetPixel(x, y, Color.FromArgb(v, v, v));
                    }
                }
                return alphaMap;
            }
        }
    }

    public class DDSSaver
    {
    }
}
