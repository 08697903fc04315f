using System;
using System.Drawing;

namespace MetricsPanelPlugin
{
    /// <summary>
    /// Stores the settings for a particular range of values for a metric (including the
    /// minimum and maximum values, a name/description for this range, and the color associated with it)
    /// </summary>
    public class MetricRangeSettings
    {
        public String Name { get; set; }

        public double Minimum { get; set; }

        public double Maximum { get; set; }

        public Color DisplayColor { get; set; }

        public bool Display { get; set; }

        /// <summary>
        /// A new range starts empty with no colour and zero width, but is shown by default.
        /// </summary>
        public MetricRangeSettings()
        {
            Name = String.Empty;
            Minimum = 0.0;
            Maximum = 0.0;
            DisplayColor = Color.Empty;
            Display = true;
        }

        /// <summary>
        /// Minimum and Maximum are stored as given; nothing here checks that min is not above max.
        /// </summary>
        public MetricRangeSettings(String name, double min, double max, Color color, bool display)
        {
            Name = name;
            Minimum = min;
            Maximum = max;
            DisplayColor = color;
            Display = display;
        }
    }
}
