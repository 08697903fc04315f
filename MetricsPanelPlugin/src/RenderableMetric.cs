using CSharpFramework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace MetricsPanelPlugin
{

    /// <summary>
    /// Lets XmlSerializer recognise RenderableData as a known type when serializing members typed
    /// as the nested class.
    /// </summary>
    [XmlInclude(typeof(RenderableMetric.RenderableData))]
    public abstract class RenderableMetric 
    {
        public abstract string Name { get; set; }

        public abstract string MetricId { get; set; }

        public abstract bool IsRenderable { get; set; }

        protected abstract List<uint> Colors { get; set; }

        protected abstract List<double[]> Ranges { get; set; }

        protected abstract List<bool> Displayable { get; set; }

        /// <summary>
        /// A render function to draw metric data on screen
        /// </summary>
        public abstract void Render(object sender, EventArgs e, VisionViewBase view);

        /// <summary>
        /// Fills the metric from a stream.
        /// </summary>
        public abstract void PopulateData(Stream stream);

        public abstract void PopulateData(List<RenderableData> data);
        /// <summary>
        /// The pure virtual class for storing a list of renderable data drawn during runtime. All drawing code
        /// must inherit from this class and populate it with data to have the object drawn by the plug-in
        /// </summary>
        public abstract class RenderableData
        {
            public abstract void Parse(string dataStr);

            public abstract System.Type GetMetricDataType();

            public abstract object GetMetricData();
        }   
        
        public void SetMetricSettings(
            string name, 
            string id, 
            List<uint> colors, 
            List<double[]> ranges = null, 
            List<Boolean> displayable = null) 
        {
            Name = name;
            MetricId = id;
            // Colors is always assigned, even when null, unlike Ranges and Displayable.
            Colors = colors;

            // A null ranges argument leaves the current Ranges untouched rather than clearing it,
            // so an earlier setting survives a call that omits it.
            if (ranges != null) 
            {
                Ranges = ranges;
            }

            // Same rule for displayable: null keeps the existing Displayable list.
            if (displayable != null)
            {
                Displayable = displayable;
            }
        }
    }
}
