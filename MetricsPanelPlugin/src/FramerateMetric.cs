/*
 * Frame-rate samples, each a 3D position with a float rate, are loaded into Data and drawn as 3D
 * text at their positions. Data comes from a text stream of "x:y:z,rate" lines or from
 * RenderableData objects that are already parsed. Render picks each sample's text color by
 * scanning Ranges in order and using the same index into Colors and Displayable. Because of that,
 * Colors and Displayable need at least as many entries as Ranges.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using CSharpFramework;
using System.IO;
using CSharpFramework.Math;
using System.Xml.Serialization;

namespace MetricsPanelPlugin
{
    [XmlInclude(typeof(FrameRateData))]
    public class FramerateMetric : RenderableMetric
    {
        #region serialized and settings-file loaded values
        public override String Name { get; set; }
        public override string MetricId { get; set; }
        public override bool IsRenderable { get; set; }
        protected override List<uint> Colors { get; set; }
        protected override List<double[]> Ranges { get; set; }
        protected override List<bool> Displayable { get; set; }
        public List<FrameRateData> Data { get; set; }
        #endregion

        public class FrameRateData : RenderableData
        {
            public Vector3F Position { get; set; }
            public float FrameRate { get; set; }

            public FrameRateData()
            {
                Position = Vector3F.Zero;
                FrameRate = 0;
            }
            public FrameRateData(Vector3F position, float frameRate)
            {
                this.Position = position;
                this.FrameRate = frameRate;
            }

            /// <summary>
            /// Splits on commas. The first token is split on colons into x, y and z, and the second
            /// token is the rate; any further fields are ignored. Invariant culture makes
            /// "57.630105" parse the same under every locale. Each failure is rethrown as a plain
            /// Exception naming the bad token, without the original error. If there is no comma,
            /// tokens[1] throws, and the message ends with an empty string.
            /// </summary>
            public override void Parse(string dataStr)
            {
                //Format 549.0:5153.0:216.0, 57.630105
                String[] tokens = dataStr.Split(',');
                try
                {
                    String[] coords = tokens[0].Split(':');
                    Position = new Vector3F(float.Parse(coords[0], CultureInfo.InvariantCulture), float.Parse(coords[1], CultureInfo.InvariantCulture), float.Parse(coords[2], CultureInfo.InvariantCulture));
                }
                catch(Exception)
                {
                    throw new Exception("Failed to parse position (" + tokens[0] + ")");
                }
                try
                {
                    FrameRate = float.Parse(tokens[1], CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    throw new Exception("Failed to parse frame rate " + (tokens.Length > 1 ? tokens[1] : String.Empty));
                }
            }


            /// <summary>
            /// Reports float because GetMetricData returns the FrameRate float, boxed.
            /// </summary>
            public override Type GetMetricDataType()
            {
                return typeof(float);
            }

            public override object GetMetricData()
            {
                return FrameRate;
            }
        }

        /// <summary>
        /// Constructor to initialize the rendering attributes.
        /// </summary>
        public FramerateMetric() : base()
        {
            Data = new List<FrameRateData>();

            //Initialize rendering attributes
            Colors = new List<uint> { VisionColors.Cyan, VisionColors.Green, VisionColors.Yellow, VisionColors.RGB(255, 172, 0), VisionColors.Red };
            // Bands are tested in list order with inclusive bounds, so a shared edge belongs to
            // the earlier band. For example, 59 matches the first band (cyan), 58.5 matches the
            // second (green), and 29 matches the fourth (orange).
            Ranges = new List<double[]> { new double[] { 59, Double.MaxValue }, new double[] { 49, 59 }, new double[] { 39, 49 }, new double[] { 29, 39 }, new double[] { Double.MinValue, 29 } };
            Displayable = new List<bool> { true, true, true, true, true };
        }

        /// <summary>
        /// Writes the frame rate at each recorded position. Colors the text depending upon
        /// the frame rate value.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <param name="view"></param>
        public override void Render(object sender, EventArgs e, VisionViewBase view)
        {
            //Print the frame rate at the current position
            foreach (FrameRateData data in Data)
            {
                //Set colors
                uint color = VisionColors.RGB(255, 255, 255);

                // Text is written only when a band matches and that band is displayable. A hidden
                // band, or a NaN rate that matches no band, draws nothing for that sample.
                for (int i = 0; i < Ranges.Count;i++ )
                {
                    if (data.FrameRate >= Ranges[i][0] && data.FrameRate <= Ranges[i][1])
                    {
                        if (!Displayable[i])
                        {
                            break;
                        }
                        color = Colors[i];
                        view.WriteText3D(data.Position, data.FrameRate.ToString(), color);
                        break;
                    }
                }

            }
        }

        /// <summary>
        /// Generates a list of framerate metrics from the specified data stream.
        /// </summary>
        /// <param name="stream">A stream reader that is reading the framerate metric data</param>
        public override void PopulateData(Stream stream)
        {
            // Reads to the end of the stream, one sample per line, and appends to the existing
            // Data rather than replacing it. A third field such as "200" is ignored. A malformed
            // line throws from float.Parse or from array indexing, and the samples added before it
            // stay in Data.
            StreamReader reader = new StreamReader(stream);

            while (!reader.EndOfStream)
            {
                String line = reader.ReadLine();
                //Format is: "828.0:5120.0:216.0,60.5898,200"
                string[] pair = line.Split(',');
                float frameRate = float.Parse(pair[1], CultureInfo.InvariantCulture);
                string[] positionList = pair[0].Split(':');
                Vector3F position = new Vector3F(float.Parse(positionList[0], CultureInfo.InvariantCulture), float.Parse(positionList[1], CultureInfo.InvariantCulture), float.Parse(positionList[2], CultureInfo.InvariantCulture));

                Data.Add(new FrameRateData(position, frameRate));
            }
        }

        /// <summary>
        /// Copies the data.
        /// </summary>
        /// <param name="data">The data to copy over.</param>
        public override void PopulateData(List<RenderableData> data)
        {
            // Replaces Data with a new list holding the same FrameRateData objects. Cast throws
            // InvalidCastException if any element is a different RenderableData type.
            Data = data.Cast<FrameRateData>().ToList();
        }

    }

}
