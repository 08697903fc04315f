/*
 * Holds a list of position and gaze-direction samples and draws each one as an arrow in a view.
 * The arrow colours run along a gradient from StartColor to EndColor. Data comes either from a
 * text stream, one "x:y:z,x:y:z" line per sample, or from an already parsed list of
 * RenderableData. Render only reads Data, so one of the PopulateData overloads must fill it first.
 * The stream overload appends to Data, while the list overload replaces it.
 */
using CSharpFramework.Serialization;
using CSharpFramework.Shapes;
using CSharpFramework;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Windows.Forms;
using CSharpFramework.Math;
using Vector3F = CSharpFramework.Math.Vector3F;

namespace MetricsPanelPlugin
{
    /// <summary>
    /// XmlInclude lets XmlSerializer recognise LookAtData objects when they appear where
    /// RenderableData is expected.
    /// </summary>
    [XmlInclude(typeof(LookAtData))]
    public class CameraLookAtMetric : RenderableMetric
    {
        /// <summary>
        /// Each direction is multiplied by this factor to place the arrow's tip: direction (0, 0.5,
        /// 0) at position (10, 0, 0) ends at (10, 50, 0).
        /// </summary>
        public const int LineDistance = 100;

        /// <summary>
        /// The gaze of the player at given positions
        /// </summary>
        public List<LookAtData> Data { get; set; }

        /// <summary>
        /// Returns the name of the metric.
        /// </summary>
        public override string Name { get; set; }

        /// <summary>
        /// Returns the metric's id.
        /// </summary>
        public override string MetricId { get; set; }

        public override bool IsRenderable { get; set; } = false;

        protected override List<uint> Colors { get; set; }
        /// <summary>
        /// Any read or write of Ranges or Displayable throws, so this metric supports neither
        /// per-range colouring nor display flags.
        /// </summary>
        protected override List<double[]> Ranges
        {
            get { throw new Exception("Ranges are invalid for use with this metric."); }
            set { throw new Exception("Ranges are invalid for use with this metric."); }
        }
        protected override List<bool> Displayable
        {
            get { throw new Exception("Displayables are invalid for use with this metric."); }
            set { throw new Exception("Displayables are invalid for use with this metric."); }
        }

        /// <summary>
        /// The constructor leaves Colors empty, so these fall back to VisionColors.Blue and
        /// VisionColors.Green until entries are added.
        /// </summary>
        public uint StartColor => Colors.Count > 0 ? Colors[0] : VisionColors.Blue;
        public uint EndColor => Colors.Count > 1 ? Colors[1] : VisionColors.Green;

        public CameraLookAtMetric() : base()
        {
            Data = new List<LookAtData>();
            IsRenderable = false;
            Colors = new List<uint>();
        }

        public override void Render(object sender, EventArgs e, VisionViewBase view)
        {
            for (int i = 0; i < Data.Count; i++)
            {
                // t = i / (Count - 1) runs from 0 to 1, so the last arrow takes EndColor. With 4
                // samples it takes 0, 1/3, 2/3 and 1; a single sample takes StartColor.
                uint col = LerpColor(StartColor, EndColor, Data.Count > 1 ? (float) i / (Data.Count - 1) : 0);
                Vector3F disNorm = Data[i].Direction;
                // The tip is Position + LineDistance * Direction, so the arrow's length depends on
                // the magnitude of Direction.
                Vector3F end = new Vector3F((float)(LineDistance * disNorm.X), (float)(LineDistance * disNorm.Y), (float)(LineDistance * disNorm.Z));
                end = end + Data[i].Position;
                view.RenderArrow(Data[i].Position, end, col, 50, 15);
            }
        }

        /// <summary>
        /// Reads the stream to its end and appends one sample per line without clearing Data, so a
        /// second call adds to the first set. Each line needs a comma between two groups of three
        /// colon-separated numbers; anything after the second comma segment is ignored.
        /// </summary>
        public override void PopulateData(Stream stream)
        {
            StreamReader reader = new StreamReader(stream);
            while (!reader.EndOfStream)
            {
                string l = reader.ReadLine();
                
                // A blank line or one with no comma yields a single segment, so segs[1] throws an
                // IndexOutOfRangeException outside either try block.
                string[] segs = l.Split(',');

                string[] posStr = segs[0].Split(':');
                string[] dirStr = segs[1].Split(':');

                Vector3F pos;
                try
                {
                    // Numbers are read with the invariant culture, so a recording's dot decimals
                    // load on a machine of any locale.
                    pos = new Vector3F(float.Parse(posStr[0], CultureInfo.InvariantCulture), float.Parse(posStr[1], CultureInfo.InvariantCulture), float.Parse(posStr[2], CultureInfo.InvariantCulture));
                }
                catch (Exception ex)
                {
                    throw new Exception("Failed to parse position (" + posStr[0] + ", " + posStr[1] + ", " + posStr[2] + ")");
                }

                Vector3F dir;
                try
                {
                    dir = new Vector3F(float.Parse(dirStr[0], CultureInfo.InvariantCulture), float.Parse(dirStr[1], CultureInfo.InvariantCulture), float.Parse(dirStr[2], CultureInfo.InvariantCulture));
                }
                catch (Exception ex)
                {
                    throw new Exception("Failed to parse direction (" + dirStr[0] + ", " + dirStr[1] + ", " + dirStr[2] + ")");
                }

                Data.Add(new LookAtData(pos, dir));
            }
        }

        /// <summary>
        /// Discards the current samples. The Cast runs during ToList, so an element that is not a
        /// LookAtData throws an InvalidCastException before Data is replaced.
        /// </summary>
        public override void PopulateData(List<RenderableData> data)
        {
            Data = data.Cast<LookAtData>().ToList();
        }

        /// <summary>
        /// Blends each channel separately; t = 0 gives startColor and t = 1 gives endColor. Each
        /// product is truncated to a byte before the two halves are added, so t = 0.5 with 255 and
        /// 255 gives 127 + 127 = 254.
        /// </summary>
        private uint LerpColor(uint startColor, uint endColor, float t)
        {
            byte[] col = new byte[4];
            col[0] = (byte)(VisionColors.GetR(startColor) * (1 - t));
            col[1] = (byte)(VisionColors.GetG(startColor) * (1 - t));
            col[2] = (byte)(VisionColors.GetB(startColor) * (1 - t));
            col[3] = (byte)(VisionColors.GetA(startColor) * (1 - t));

            // No channel can overflow for t in [0, 1]: a*(1-t) + b*t is at most 255, and
            // truncating each part only lowers the sum.
            col[0] += (byte)(VisionColors.GetR(endColor) * t);
            col[1] += (byte)(VisionColors.GetG(endColor) * t);
            col[2] += (byte)(VisionColors.GetB(endColor) * t);
            col[3] += (byte)(VisionColors.GetA(endColor) * t);

            return VisionColors.RGBA(col[0], col[1], col[2], col[3]);
        }

        /// <summary>
        /// One sample: where the camera was and which way it looked.
        /// </summary>
        public class LookAtData : RenderableData
        {
            public Vector3F Position { get; set; }
            public Vector3F Direction { get; set; }

            /// <summary>
            /// A parameterless constructor is what XmlSerializer needs to rebuild samples; both
            /// vectors start at zero.
            /// </summary>
            public LookAtData() : base()
            {
                Position = Vector3F.Zero;
                Direction = Vector3F.Zero;
            }

            public LookAtData(Vector3F position, Vector3F direction)
            {
                Position = position;
                Direction = direction;
            }

            /// <summary>
            /// Uses the same line format as the stream overload but fills this instance in place.
            /// The segs[1] lookup is inside the second try, so a missing comma is reported as a
            /// direction error rather than an index error.
            /// </summary>
            public override void Parse(string dataStr)
            {
                string[] segs = dataStr.Split(',');

                try
                {
                    string[] posStr = segs[0].Split(':');
                    Position = new Vector3F(float.Parse(posStr[0], CultureInfo.InvariantCulture), float.Parse(posStr[1], CultureInfo.InvariantCulture), float.Parse(posStr[2], CultureInfo.InvariantCulture));
                }
                catch (Exception ex)
                {
                    throw new Exception("Failed to parse position (" + segs[0] + ")");
                }

                try
                {
                    string[] dirStr = segs[1].Split(':');
                    Direction = new Vector3F(float.Parse(dirStr[0], CultureInfo.InvariantCulture), float.Parse(dirStr[1], CultureInfo.InvariantCulture), float.Parse(dirStr[2], CultureInfo.InvariantCulture));
                }
                catch (Exception ex)
                {
                    // The length check keeps the error message from indexing past a single
                    // segment.
                    throw new Exception("Failed to parse direction (" + (segs.Length > 1 ? segs[1] : String.Empty) + ")");
                }
            }

            /// <summary>
            /// Reports Vector3F to match GetMetricData, which exposes only Position; Direction is
            /// not returned.
            /// </summary>
            public override Type GetMetricDataType()
            {
                return typeof(Vector3F);
            }

            public override object GetMetricData()
            {
                return Position;
            }
        }
    }
}
