/*
 * Loads the plug-in's embedded resources through one ResourceManager, created on first use from
 * this assembly's MetricsPanelPlugin.Resource table, and hands out the toolbar bitmap.
 */
namespace MetricsPanelPlugin
{
    /// <summary>
    /// The plug-in's images, from Resource.resx.
    /// </summary>
    internal class Resource
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("MetricsPanelPlugin.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap ToolbarImage
        {
            // A missing entry makes GetObject return null, which the cast passes on.
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ToolbarImage"); }
        }
    }
}
