/*
 * Holds one time sample with at most one data object per metric type. AddMetric writes each entry
 * both to the type-keyed Metrics dictionary, used for lookups, and to MetricList, which is what
 * XmlSerializer writes because Metrics is ignored; the XmlInclude attributes let that list hold
 * the derived data classes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MetricsPanelPlugin
{
    [XmlInclude(typeof(RenderableMetric.RenderableData))]
    [XmlInclude(typeof(CameraLookAtMetric.LookAtData))]
    [XmlInclude(typeof(PositionTraceMetric.PositionData))]
    [XmlInclude(typeof(FramerateMetric.FrameRateData))]
    public class MetricDataPoint
    {
        public float Time { get; set; }

        [XmlIgnore]
        public Dictionary<System.Type, RenderableMetric.RenderableData> Metrics { get; set; }

        public List<RenderableMetric.RenderableData> MetricList { get; set; }
        
        public MetricDataPoint()
        {
            Metrics = new Dictionary<System.Type, RenderableMetric.RenderableData>();
            MetricList = new List<RenderableMetric.RenderableData>();
        }

        public void AddMetric(System.Type metricType, RenderableMetric.RenderableData metricData)
        {
            // The dictionary goes first, so a duplicate type throws here before the list is
            // touched and the two collections stay in step.
            Metrics.Add(metricType, metricData);
            MetricList.Add(metricData);
        }
    }
}
