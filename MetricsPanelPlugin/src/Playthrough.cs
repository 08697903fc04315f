using System;
using System.Globalization;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using CSharpFramework;
using System.Xml.Serialization;

namespace MetricsPanelPlugin
{
    /// <summary>
    /// This class represents the playthrough of a single map in a game.
    /// It holds a list of MetricDataPoints that represent the events that occured
    /// as well as a dictionary of RenderableMetric objects that are parsed from the data
    /// points.
    /// </summary>
    [XmlInclude(typeof(MetricDataPoint))]
    public class Playthrough
    {
        /// <summary>
        /// Each entry is one logged event; the list is the only state that is serialized, while the
        /// dictionaries below are rebuilt at runtime.
        /// </summary>
        private List<MetricDataPoint> mData;
        /// <summary>
        /// Built lazily by GetMetric, one RenderableMetric per metric type, and kept for the life
        /// of this playthrough.
        /// </summary>
        private Dictionary<Type, RenderableMetric> mGatheredMetrics;
        /// <summary>
        /// Keyed by the metric type (the first entry of each MetricTypes array); true means the
        /// metric still has to reload its settings from the XML file.
        /// </summary>
        private Dictionary<Type, bool> mUpdateColors;

        /// <summary>
        /// The name of this playthrough (Playthrough 1, 2, etc).
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// A list of every metric data point that makes up this playthrough.
        /// </summary>
        public List<MetricDataPoint> Data
        {
            get { return mData; }
            set { mData = value; }
        }

        public bool IsRendering
        {
            // True when at least one metric already gathered is renderable; metrics never
            // requested through GetMetric are not counted.
            get { return mGatheredMetrics.Values.Count(m => m.IsRenderable) > 0; }
        }

        /// <summary>
        /// Default constructor that initializes the needed data structures.
        /// Used only for serialization.
        /// </summary>
        public Playthrough()
        {
            Name = String.Empty;
            mData = new List<MetricDataPoint>();
            mGatheredMetrics = new Dictionary<Type, RenderableMetric>();
            mUpdateColors = new Dictionary<Type, bool>();

            // Every known metric starts flagged, so the first GetMetric for a type always applies
            // the XML settings.
            foreach (Type[] typeSet in EditorPlugin.MetricTypes.Values)
            {
                mUpdateColors.Add(typeSet[0], true);
            }
        }

        /// <summary>
        /// Constructor used to initialize a new playthrough and populate
        /// it with data from a stream.
        /// </summary>
        /// <param name="name">The name of the playthrough.</param>
        /// <param name="stream">The stream that contains the data for the playthrough.</param>
        /// <throws>Exception</throws> if the stream could not be read, or did not have the correct form.
        public Playthrough(string name, Stream stream)
            : this()
        {
            this.Name = name;
            PopulateData(stream);
        }

        /// <summary>
        /// Helper method used to populate the data of the playthrough.
        /// </summary>
        /// <param name="stream">Stream to read the data on (such as Block Storage)</param>
        private void PopulateData(Stream stream)
        {
            // The reader is not disposed here, so the caller keeps ownership of the stream.
            StreamReader reader = new StreamReader(stream);
            while (!reader.EndOfStream)
            {
                //If we encounter an exception, we need to immediately stop
                //processing the data
                try
                {
                    //Must be a DataPoint
                    String line = reader.ReadLine();
                    // Each record is read as one opening line, one time line, metric lines, and a
                    // closing "}" line.
                    MetricDataPoint dataPoint = new MetricDataPoint();

                    line = reader.ReadLine().Trim();
                    float time;

                    // Takes the text after the first colon, so "time: 12.5," gives "12.5," before
                    // the trailing comma is removed.
                    String timeStr = line.Split(':')[1].Trim();
                    //Chop off the comma at the end
                    if (timeStr.EndsWith(","))
                    {
                        timeStr = timeStr.Substring(0, timeStr.Length - 1);
                    }
                    // A time that does not parse is not an error; the point keeps its default
                    // time.
                    if (Single.TryParse(timeStr, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out time))
                    {
                        dataPoint.Time = time;
                    }

                    bool isEnd = false;
                    while (!isEnd)
                    {
                        // If the stream ends before the closing "}", ReadLine returns null and
                        // Trim throws, so a truncated record fails the whole load.
                        line = reader.ReadLine().Trim();
                        try
                        {
                            if (line == "}")
                            {
                                isEnd = true;
                            }
                            else
                            {
                                //Determine which metric this data is for
                                string metricId = line.Split(':')[0];
                                Type metricType = null;
                                Type renderableGenericType = null;

                                if (EditorPlugin.MetricTypes.ContainsKey(metricId))
                                {
                                    metricType = EditorPlugin.MetricTypes[metricId][0];
                                    renderableGenericType = EditorPlugin.MetricTypes[metricId][1];
                                }
                                else
                                {
                                    // An unknown metric ID aborts the whole load rather than
                                    // skipping the line.
                                    throw new Exception("No metric class exists for the ID '" + metricId + "'.");
                                }

                                // If a data point repeats a metric type, only the first line for
                                // it is kept and later ones are ignored.
                                if (metricType != null && !dataPoint.Metrics.ContainsKey(metricType))
                                {
                                    //Get the string that holds the data for this metric
                                    int lengthOfPrefix = metricId.Length + ": ".Length - 1;
                                    string renderableString = line.Substring(lengthOfPrefix, line.Length - lengthOfPrefix);

                                    //Create the renderable metric
                                    RenderableMetric.RenderableData tempData = (RenderableMetric.RenderableData)Activator.CreateInstance(renderableGenericType);
                                    if (tempData != null)
                                    {
                                        tempData.Parse(renderableString);
                                        dataPoint.AddMetric(metricType, tempData);
                                    }
                                    else
                                    {
                                        throw new Exception("Could not parse the RenderableData for this data point.");
                                    }

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Wraps the error with the offending line so the caller can see which
                            // input failed.
                            throw new Exception("Error parsing line '" + line + "'. See inner exception for details.", ex);
                        }
                    }

                    //Add the data point once we have all the data parsed
                    mData.Add(dataPoint);
                }
                catch(Exception ex)
                {
                    // Rethrowing this way resets the stack trace, but the message and inner
                    // exception from the wrapper above are kept.
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Sets up the dictionaries in each dataPoint for accessing each type
        /// of metric rendering data. This must be called after this datastructure
        /// is deserialized for normal operation of the class.
        /// </summary>
        public void PopulateMetricLookUps()
        {
            // Maps each renderable data class back to its metric type. Two metrics that share a
            // data class would make Add throw.
            Dictionary<Type, Type> renderableToMetricType = new Dictionary<Type, Type>();
            foreach (KeyValuePair<string, Type[]> idTypePair in EditorPlugin.MetricTypes)
            {
                renderableToMetricType.Add(idTypePair.Value[1], idTypePair.Value[0]);
            }

            foreach (MetricDataPoint dataPoint in mData)
            {
                foreach (RenderableMetric.RenderableData data in dataPoint.MetricList)
                {
                    // Metrics is not rebuilt after deserialization, so this must run exactly once.
                    // A second call throws on duplicate keys.
                    dataPoint.Metrics.Add(renderableToMetricType[data.GetType()], data);
                }
            }
        }

        /// <summary>
        /// Render each metric using the proper settings.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <param name="view"></param>
        /// <param name="renderedMetrics"></param>
        public void Render(object sender, EventArgs e, VisionViewBase view, Dictionary<Type, bool> renderedMetrics)
        {
            // When the settings file changes, every metric type is flagged again, so each one
            // reloads its colours the next time it is fetched.
            if (EditorPlugin.SettingsUpdated)
            {
                Dictionary<Type, bool> newUpdateDictionary = new Dictionary<Type, bool>();
                foreach (Type metric in mUpdateColors.Keys)
                {
                    newUpdateDictionary.Add(metric, true);
                }

                mUpdateColors = newUpdateDictionary;
            }
            foreach (KeyValuePair<Type, bool> typeDisplayPair in renderedMetrics)
            {
                if (typeDisplayPair.Value)
                {
                    // Fetching the metric builds it on first use and also applies any pending
                    // settings reload.
                    RenderableMetric metric = GetMetric(typeDisplayPair.Key);
                    if (metric != null && metric.IsRenderable)
                    {
                        metric.Render(sender, e, view);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a lazy-loaded Renderable metric of the specified type.
        /// </summary>
        /// <param name="metricType">The type of the metric to retrieve.</param>
        /// <returns>The found RenderableMetric, or null if a matching one could not be found.</returns>
        public RenderableMetric GetMetric(Type metricType)
        {
            RenderableMetric metric = null;
            if (mGatheredMetrics.ContainsKey(metricType))
            {
                metric = mGatheredMetrics[metricType];
            }
            else
            {
                // Collects this type's entries from every data point in recording order. A type
                // with no entries still gets an empty metric.
                List<RenderableMetric.RenderableData> filteredData = mData.SelectMany(m => m.Metrics).Where(m => m.Key == metricType).Select(kvp => kvp.Value).ToList();
                metric = (RenderableMetric)Activator.CreateInstance(metricType);
                metric.PopulateData(filteredData);

                mGatheredMetrics.Add(metricType, metric);
            }

            // Throws KeyNotFoundException for a type that is not in MetricTypes.
            if (mUpdateColors[metricType])
            {
                LoadSettingsForMetric(metric);
                mUpdateColors[metricType] = false;
            }

            return metric;
        }

        /// <summary>
        /// Loads the metric setting from the settings XML document and applies them to the specified metric.
        /// </summary>
        /// <param name="metric">The metric to apply the settings to.</param>
        private void LoadSettingsForMetric(RenderableMetric metric)
        {
            // Reverse lookup from the metric's class to its ID. A class that is not registered
            // yields a null ID, so no settings element matches.
            string metricId = (from k in EditorPlugin.MetricTypes where k.Value[0] == metric.GetType() select k).FirstOrDefault().Key;

            // Takes the first DisplaySettings child whose id matches. When none does,
            // metricSettings is null and the next access throws.
            var metricSettings = (from e in EditorPlugin.MetricSettingsXmlFile.Root.Element("DisplaySettings").Elements()
                                  where e.Attribute("id").Value == metricId
                                  select e).FirstOrDefault();

            List<uint> colors = new List<uint>();
            List<double[]> ranges = null;
            List<bool> visibilities = null;

            //Pull the settings from the XML file and load them into the metric
            if (metricSettings.Attribute("start") != null && metricSettings.Attribute("end") != null)
            {
                Color color = DataHelper.GetColorFromString(metricSettings.Attribute("start").Value);
                colors.Add(VisionColors.RGBA(color.R, color.G, color.B, color.A));

                color = DataHelper.GetColorFromString(metricSettings.Attribute("end").Value);
                colors.Add(VisionColors.RGBA(color.R, color.G, color.B, color.A));
            }
            else
            {
                if (metricSettings.Elements("Range").Count() > 0)
                {
                    ranges = new List<double[]>();
                    visibilities = new List<bool>();

                    // Colors, ranges and visibilities are appended together, so index i in each
                    // list describes the same Range element.
                    foreach (var element in metricSettings.Elements("Range"))
                    {

                        Color color = DataHelper.GetColorFromString(element.Attribute("color").Value);
                        colors.Add(VisionColors.RGBA(color.R, color.G, color.B, color.A));
                        visibilities.Add(Boolean.Parse(element.Attribute("display").Value));

                        double[] rangeArray = new double[] { Convert.ToDouble(element.Attribute("min").Value), Convert.ToDouble(element.Attribute("max").Value) };
                        ranges.Add(rangeArray);
                    }
                }
            }

            metric.SetMetricSettings(metricSettings.Attribute("name").Value, metricId, colors, ranges, visibilities);
        }
    }
}
