/*
 * Loads a sequence of timed world positions and draws each one as a cross whose colour fades from
 * a start colour to an end colour across the time span. Data comes either from text lines of the
 * form x:y:z,time through PopulateData(Stream) or from already parsed PositionData objects. Both
 * paths set mStartTime and mEndTime, which Render uses to normalise each point's time. Colors
 * supplies the two end colours, with green and red as fallbacks, and the base class's range and
 * displayable settings throw on any access.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;

using CSharpFramework;
using CSharpFramework.Math;

namespace MetricsPanelPlugin
{
    [XmlInclude(typeof(PositionData))]
    public class PositionTraceMetric : RenderableMetric
    {
        public override string Name { get; set; }

        public override string MetricId { get; set; }

        public override bool IsRenderable { get; set; }

        protected override List<uint> Colors { get; set; }

        protected override List<double[]> Ranges
        {
            get
            {
                throw new Exception("Ranges are invalid for use with this metric.");
            }

            set
            {
                throw new Exception("Ranges are invalid for use with this metric.");
            }
        }

        protected override List<bool> Displayable
        {
            get
            {
                throw new Exception("Displayables are invalid for use with this metric.");
            }

            set
            {
                throw new Exception("Displayables are invalid for use with this metric.");
            }
        }

        public List<PositionData> Data { get; set; }
        public uint mStartColor
        {
            get
            {
                if (Colors.Count > 0)
                {
                    return Colors[0];
                }

                return VisionColors.RGB(0, 255, 0);
            }
        }

        public uint mEndColor
        {
            get
            {
                if (Colors.Count > 1)
                {
                    return Colors[1];
                }

                return VisionColors.RGB(255, 0, 0);
            }
        }

        public float mStartTime { get; set; }
        public float mEndTime { get; set; }
        
        public PositionTraceMetric()
        {
            Data = new List<PositionData>();
            IsRenderable = false;
            Colors = new List<uint>();
        }

        public override void Render(Object sender, EventArgs e, VisionViewBase view)
        {
            // When all points share one time, difference is zero and every point takes the start
            // colour.
            float difference = mEndTime - mStartTime;

            foreach (var point in Data)
            {
                // t runs from 0 at mStartTime to 1 at mEndTime. For example, with times 0 to 10, a
                // point at 5 gets t = 0.5, and with the default green and red, LerpColor gives red
                // and green channels of 127 each.
                uint color = LerpColor(mStartColor, mEndColor, difference == 0 ? 0 : (point.Time - mStartTime) / difference);

                view.RenderCross(point.Position, 25.0f, color, 10.0f);
            }
        }

        public override void PopulateData(Stream stream)
        {
            StreamReader reader = new StreamReader(stream);
            bool firstPoint = true;

            while (!reader.EndOfStream)
            {
                String line = reader.ReadLine();
                // Each line must be x:y:z,time with invariant-culture numbers, e.g.
                // 1.5:-2:0.25,3.0; a line missing either part, including a blank line, throws an
                // index or format exception.
                String[] lineTokens = line.Split(new char[] { ',' });
                String[] posTokens = lineTokens[0].Split(new char[] { ':' });
                float time = float.Parse(lineTokens[1], CultureInfo.InvariantCulture);

                // The first line sets mStartTime and every line overwrites mEndTime, so the span
                // assumes the lines come in time order; repeated calls append to Data rather than
                // replacing it.
                if (firstPoint)
                {
                    mStartTime = time;
                    firstPoint = false;
                }

                mEndTime = time;

                Data.Add(new PositionData(new Vector3F(float.Parse(posTokens[0], CultureInfo.InvariantCulture), float.Parse(posTokens[1], CultureInfo.InvariantCulture), float.Parse(posTokens[2], CultureInfo.InvariantCulture)), time));
            }
        }

        public override void PopulateData(List<RenderableData> data)
        {
            // Cast throws if any element is not a PositionData. Unlike the stream overload, this
            // replaces Data and takes the minimum and maximum time, so order does not matter; an
            // empty list leaves the previous times in place.
            Data = data.Cast<PositionData>().ToList();

            if (Data.Count > 0)
            {
                mStartTime = Data.Min(d => d.Time);
                mEndTime = Data.Max(d => d.Time);
            }
        }

        /// <summary>
        /// Blends each channel as start*(1-t) + end*t, truncating each product to a byte before the
        /// two are summed.
        /// </summary>
        private uint LerpColor(uint startColor, uint endColor, float t)
        {
            Byte[] finalColor = new Byte[4];

            finalColor[0] = (byte)(VisionColors.GetR(startColor) * (1 - t));
            finalColor[1] = (byte)(VisionColors.GetG(startColor) * (1 - t));
            finalColor[2] = (byte)(VisionColors.GetB(startColor) * (1 - t));
            finalColor[3] = (byte)(VisionColors.GetA(startColor) * (1 - t));

            finalColor[0] += (byte)(VisionColors.GetR(endColor) * t);
            finalColor[1] += (byte)(VisionColors.GetG(endColor) * t);
            finalColor[2] += (byte)(VisionColors.GetB(endColor) * t);
            finalColor[3] += (byte)(VisionColors.GetA(endColor) * t);

            return VisionColors.RGBA(finalColor[0], finalColor[1], finalColor[2], finalColor[3]);
        }

        /// <summary>
        /// One sample for this metric. Parse accepts the same x:y:z,time text as the stream loader,
        /// and GetMetricDataType reports Vector3F so report tables can type the column.
        /// </summary>
        public class PositionData : RenderableData
        {
            public Vector3F Position { get; set; }
            public float Time { get; set; }

            public PositionData()
            {
                Position = Vector3F.Zero;
                Time = 0.0f;
            }

            public PositionData(Vector3F position, float time)
            {
                Position = position;
                Time = time;
            }

            public override void Parse(String dataStr)
            {
                String[] tokens = dataStr.Split(new char[] { ',' });
                
                try
                {
                    // The time is read first, so a line with both parts bad reports only the time;
                    // the message includes the offending token, or nothing when there is no comma.
                    Time = float.Parse(tokens[1], CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    throw new Exception("Failed to parse time " + (tokens.Length > 1 ? tokens[1] : String.Empty));
                }

                try
                {
                    String[] componentTokens = tokens[0].Split(new char[] { ':' });
                    Position = new Vector3F(float.Parse(componentTokens[0], CultureInfo.InvariantCulture), float.Parse(componentTokens[1], CultureInfo.InvariantCulture), float.Parse(componentTokens[2], CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                    // Any failure in the three components, including having fewer than three, is
                    // rewrapped with the whole position text.
                    throw new Exception("Failed to parse position (" + tokens[0] + ")");
                }
            }

            public override System.Type GetMetricDataType()
            {
                return typeof(Vector3F);
            }

            public override Object GetMetricData()
            {
                return Position;
            }
        }
    }
}
