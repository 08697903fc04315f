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
    }

    public class DDSSaver
    {
    }
}
