/*
 * Hooks a metrics visualization panel into the editor. On init it loads MetricSettings.xml from
 * beside the assembly, creates a docked panel with a toolbar button that shows or hides it, and
 * subscribes to scene changes and the pre-render event. Playthroughs are kept by name in
 * LoadedPlaythroughs, and each frame every one of them renders using the shared RenderedMetrics
 * flags. Playthroughs arrive from a stream through AddPlaythrough or from a byte buffer through
 * LoadPlaythroughs, and SavePlaythroughs writes them back with one cached serializer.
 * UpdateRenderState switches one metric on one playthrough and refreshes the active view.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Drawing;

using System.IO;

using CSharpFramework;

namespace MetricsPanelPlugin {
	public enum MetricTypes { None, PositionTrace, FrameRateTrace, CameraTrace };
	
	public class EditorPlugin : IEditorPluginModule {
		
		/// <summary>
		/// Maps each metric id to a pair where index 0 is the metric class and index 1 its data
		/// class; only index 0 is read in this class. Being static, it is rebuilt by every
		/// constructor call.
		/// </summary>
		public static Dictionary<string, Type[]> MetricTypes;
		/// <summary>
		/// Default render flag per metric class, all true at construction. It is passed to every
		/// playthrough's Render and supplies the initial state for newly added playthroughs.
		/// </summary>
		public Dictionary<Type, Boolean> RenderedMetrics;
		
		private MetricsPanel mPanel;
		// A serializer made with extra types builds a new assembly each time, so one is kept for
		// every save and load.
		private static XmlSerializer mPlaythroughSerializer;
		private ToolStripButton mToolbarButton;
		
		public Dictionary<string, Playthrough> LoadedPlaythroughs { get; set; }
		
		public static XDocument MetricSettingsXmlFile { get; set; }
		public static Boolean SettingsUpdated { get; set; }

		// constructor
		public EditorPlugin() {
			
			MetricsPanelPlugin.EditorPlugin.MetricTypes = new Dictionary<string, Type[]> {
				{ "framerateInfo", new Type[]{ typeof(FramerateMetric), typeof(FramerateMetric.FrameRateData) } },
				{ "positionInfo", new Type[]{ typeof(PositionTraceMetric), typeof(PositionTraceMetric.PositionData) } },
				{ "cameraLookAtInfo", new Type[]{ typeof(CameraLookAtMetric), typeof(CameraLookAtMetric.LookAtData) } },
			};
			
			this.RenderedMetrics = new Dictionary<Type, Boolean>();
			
			foreach(Type[] t in EditorPlugin.MetricTypes.Values) {
				RenderedMetrics.Add(t[0], true);
			}
			
			// Starts true so the first rendered frame sees fresh settings; RenderLoop clears it
			// after that frame.
			EditorPlugin.SettingsUpdated = true;

			_version = 1;
			_name = "MetricsPanelPlugin";
			LoadedPlaythroughs = new Dictionary<string, Playthrough>();
		}

		// called when the plugin is loaded
		public override bool InitPluginModule() {
			// The assembly's CodeBase URI is turned into a local path, so the settings file must
			// sit next to the plugin DLL. If it is missing, XDocument.Load throws and init fails.
			MetricSettingsXmlFile = XDocument.Load(Path.Combine(Path.GetDirectoryName(new Uri(typeof(EditorPlugin).Assembly.CodeBase).LocalPath), "MetricSettings.xml"));
			mPanel = new MetricsPanel(EditorManager.ApplicationLayout.DockingArea);

			// Stays disabled until SceneChanged reports a scene.
			mPanel.Enabled = false;
			mPanel.mEditorPlugin = this;
			mToolbarButton = new ToolStripButton();
			mToolbarButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			mToolbarButton.Image = MetricsPanelPlugin.Resource.ToolbarImage;
			mToolbarButton.ToolTipText = "Displays Escherreal metrics visualization panel.";
			mToolbarButton.Visible = true;
			mToolbarButton.Enabled = true;
			mToolbarButton.Click += new EventHandler(Button_Toolbar_Click);
			EditorManager.GUI.MainToolBar.Items.Add(mToolbarButton);
			EditorManager.SceneChanged += new SceneChangedEventHandler(SceneChanged);
			EditorManager.EngineManager.OnBeforeRenderScene += new CSharpFramework.IEngineManager.RenderSceneEventHandler(RenderLoop);
			return true;
		}

		// called when the plugin is unloaded
		public override bool DeInitPluginModule() {
			// Removing a freshly created delegate works because delegates compare equal by target
			// and method.
			EditorManager.SceneChanged -= new SceneChangedEventHandler(SceneChanged);
			EditorManager.EngineManager.OnBeforeRenderScene -= new CSharpFramework.IEngineManager.RenderSceneEventHandler(RenderLoop);
			mPanel.Close();
			mPanel.Dispose();
			mPanel = null;
			mToolbarButton.Click -= new EventHandler(Button_Toolbar_Click);
			EditorManager.GUI.MainToolBar.Items.Remove(mToolbarButton);
			mToolbarButton = null;
			return true;
		}

		public override bool IsStandardPlugin {
			get { return true; }
		}

		private void SceneChanged(object sender, SceneChangedArgs args) {
			mPanel.Enabled = (EditorManager.Scene != null);
			mToolbarButton.Enabled = (EditorManager.Scene != null);
		}

		private void Button_Toolbar_Click(object sender, EventArgs e) {
			if(mPanel.IsHidden) {
				mPanel.ShowDockable();
			} else {
				mPanel.Hide();
			}
		}
		
		private void RenderLoop(object sender, EventArgs e) {

			// SettingsUpdated is cleared only after a frame that actually rendered, so a change
			// made while rendering is off is still seen when it resumes.
			if(this.mPanel.RenderingEnabled()) {
				VisionViewBase view = EditorManager.ActiveView;
				
				foreach(Playthrough playthrough in LoadedPlaythroughs.Values)
					playthrough.Render(sender, e, view, RenderedMetrics);

				if(EditorPlugin.SettingsUpdated)
					EditorPlugin.SettingsUpdated = false;
			}
		}
		
		/// <summary>
		/// On failure it returns null and puts the message in exceptions. A duplicate name also
		/// ends up here because Dictionary.Add throws.
		/// </summary>
		public Playthrough AddPlaythrough(string playthroughName, Stream stream, Boolean isRendered, out List<string> exceptions) {
			
			exceptions = new List<String>();
			
			//create playthrough gameobject add to lookup dictionary and return it
			try {
				Playthrough playthrough = new Playthrough(playthroughName, stream);
				LoadedPlaythroughs.Add(playthroughName, playthrough);
				
				// When isRendered is false, each metric keeps whatever IsRenderable value the
				// Playthrough gave it.
				if(isRendered)
					foreach(string metricId in EditorPlugin.MetricTypes.Keys)
						UpdateRenderState(playthroughName, metricId, RenderedMetrics[MetricTypes[metricId][0]]);
								
				return playthrough;
			} catch(Exception e) {
				exceptions.Add("Error parsing metrics data: " + e.Message);
			}
			
			return null;
		}
		
		public byte[] SavePlaythroughs() {
			
			// The metric classes (index 0 of each pair) are passed as extra types so that metric
			// objects inside playthroughs can be written and read back.
			XmlSerializer xmlSerial = mPlaythroughSerializer ?? (mPlaythroughSerializer = new XmlSerializer(typeof(List<Playthrough>), MetricsPanelPlugin.EditorPlugin.MetricTypes.Values.Select(v => v.First()).ToArray()));			
			MemoryStream memStream = new MemoryStream();
			xmlSerial.Serialize(memStream, this.LoadedPlaythroughs.Values.ToList<Playthrough>());
						
			// Only the serialized XML; the stream's backing array can be longer.
			return memStream.ToArray();
		}
		
		public void LoadPlaythroughs(byte[] buffer, out List<String> exceptions) {
			
			exceptions = new List<String>();
			
			MemoryStream memStream = new MemoryStream(buffer);
			XmlSerializer xmlSerial = mPlaythroughSerializer ?? (mPlaythroughSerializer = new XmlSerializer(typeof(List<Playthrough>), MetricsPanelPlugin.EditorPlugin.MetricTypes.Values.Select(v => v.First()).ToArray()));			
			XmlReader xmlReader = XmlReader.Create(memStream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
			
			// Malformed XML throws here, outside the per-playthrough try, so the exception reaches
			// the caller instead of the exceptions list.
			List<Playthrough> loadedPlaythroughs = (List<Playthrough>)(List<Playthrough>)xmlSerial.Deserialize(xmlReader);
			
			foreach(Playthrough playthrough in loadedPlaythroughs) {
				
				try {
					// Runs before the name check. Example: loading A, B, A while A is already
					// loaded reports both A entries and adds only B.
					playthrough.PopulateMetricLookUps();
					
					if(!(LoadedPlaythroughs.ContainsKey(playthrough.Name)))
						LoadedPlaythroughs.Add(playthrough.Name, playthrough);
					else
						throw new Exception("Playthrough '" + playthrough.Name + "' has already been loaded and will not be added again.");
					
					foreach(string metricId in EditorPlugin.MetricTypes.Keys)
						UpdateRenderState(playthrough.Name, metricId, RenderedMetrics[MetricTypes[metricId][0]]);
					
					// Only this load path adds entries to the panel list.
					mPanel.AddPlaythroughToList(playthrough.Name, playthrough);
					
				} catch(Exception e) {
					exceptions.Add(e.Message);
				}
			}
			
		}
		
		public void RemovePlaythrough(string playthroughName) {
			// Metrics are switched off before removal so the view refreshes without them; an
			// unknown name changes nothing.
			foreach(string metricId in EditorPlugin.MetricTypes.Keys)
				UpdateRenderState(playthroughName, metricId, false);
			
			LoadedPlaythroughs.Remove(playthroughName);
		}
		
		public void ClearAllPlaythroughs() {
			// The nested loop only reads the dictionary, and Clear waits until after it finishes.
			foreach(string playthroughName in LoadedPlaythroughs.Keys)
				foreach(string metricId in EditorPlugin.MetricTypes.Keys)
					UpdateRenderState(playthroughName, metricId, false);
			
			LoadedPlaythroughs.Clear();
		}
		
		/// <summary>
		/// An unknown playthrough name, or a playthrough without that metric, is ignored, but an
		/// unknown metricId throws KeyNotFoundException. Each change refreshes the view, so
		/// clearing N playthroughs refreshes it up to 3N times.
		/// </summary>
		public void UpdateRenderState(string playthroughName, string metricId, Boolean state) {
			if(LoadedPlaythroughs.ContainsKey(playthroughName)) {
				RenderableMetric metric = LoadedPlaythroughs[playthroughName].GetMetric(EditorPlugin.MetricTypes[metricId][0]);
				if(metric != null) {
					metric.IsRenderable = state;
					EditorManager.ActiveView.UpdateView(false);
				}
			}
		}
	}

}
