using System;
using System.Drawing;
using System.Globalization;

namespace MetricsPanelPlugin
{
    public static class DataHelper
    {
        /// <summary>
        /// A colour of the settings file: "R,G,B" or "R,G,B,A" with components from 0 to 255, or a
        /// colour name or #RRGGBB.
        /// </summary>
        public static Color GetColorFromString(string colorString)
        {
            string[] parts = colorString.Split(',');
            if (parts.Length == 1)
            {
                return ColorTranslator.FromHtml(colorString.Trim());
            }
            if (parts.Length != 3 && parts.Length != 4)
            {
                throw new FormatException("The colour '" + colorString + "' must have three or four components.");
            }
            int[] c = Array.ConvertAll(parts, p => int.Parse(p.Trim(), CultureInfo.InvariantCulture));
            return Color.FromArgb(parts.Length == 4 ? c[3] : 255, c[0], c[1], c[2]);
        }
    }
}
