/*
 * Tests the metrics panel plug-in as the editor hosts it. PluginFixture docks the shared docking
 * area in a shown window and starts the plug-in. It reaches the private panel by reflection and
 * takes its button from the main toolbar. Tests then set a scene, feed text logs through Add and
 * render a view frame to inspect the primitives drawn. Other tests cover report definitions parsed
 * from XML, per-metric line parsing under a comma-decimal locale, and settings colour strings.
 * EditorManager is static, so Dispose clears the scene and deinitialises the plug-in, leaving the
 * next test with no scene.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using CSharpFramework;
using CSharpFramework.Scene;
using MetricsPanelPlugin;
using Xunit;

namespace Editor.Tests.MetricsPanelPluginTests
{
    /// <summary>
    /// The plug-in started as the editor starts it, in a shown main window with a scene.
    /// </summary>
    public class PluginFixture : IDisposable
    {
        public EditorPlugin Plugin = new EditorPlugin();
        public Form Window = new Form();
        public MetricsPanel Panel;
        public ToolStripButton Button;

        /// <summary>
        /// Sets a view and a null scene before the plug-in starts, so the panel begins disabled, as
        /// the first PluginTests test expects.
        /// </summary>
        public PluginFixture()
        {
            EditorManager.ActiveView = new VisionViewBase();
            EditorManager.Scene = null;
            Window.Controls.Add(EditorManager.ApplicationLayout.DockingArea);
            Window.Show();
            Assert.True(Plugin.InitPluginModule());
            // Reads the private field mPanel by name, so renaming that field breaks every test
            // here.
            Panel = (MetricsPanel)typeof(EditorPlugin).GetField("mPanel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Plugin);
            // Takes the last toolbar button, which relies on the plug-in appending its button to
            // the end of the toolbar.
            Button = EditorManager.GUI.MainToolBar.Items.OfType<ToolStripButton>().Last();
        }

        /// <summary>
        /// Clicking the button toggles the panel, so it is clicked only while the panel is hidden;
        /// a second click would hide it again.
        /// </summary>
        public void Open()
        {
            EditorManager.Scene = new IScene();
            if (Panel.IsHidden)
                Button.PerformClick();
        }

        /// <summary>
        /// Parses the log, fails the test on any parse error, then lists the playthrough on the
        /// panel in a separate call.
        /// </summary>
        public Playthrough Add(string name, string log)
        {
            List<string> errors;
            Playthrough playthrough = Plugin.AddPlaythrough(name, new MemoryStream(Encoding.ASCII.GetBytes(log)), true, out errors);
            Assert.Empty(errors);
            Panel.AddPlaythroughToList(name, playthrough);
            return playthrough;
        }

        /// <summary>
        /// The primitives are read back from the view after it updates once.
        /// </summary>
        public List<DrawnPrimitive> Frame()
        {
            EditorManager.ActiveView.UpdateView(false);
            return EditorManager.ActiveView.LastFrame;
        }

        /// <summary>
        /// The docking area is taken out before the window is disposed, because disposing a form
        /// disposes its child controls and the next fixture re-adds the same static docking area.
        /// </summary>
        public void Dispose()
        {
            Plugin.DeInitPluginModule();
            Window.Controls.Remove(EditorManager.ApplicationLayout.DockingArea);
            Window.Dispose();
            EditorManager.Scene = null;
        }

        /// <summary>
        /// Sets every check box with this text anywhere in the panel's control tree; if none match,
        /// nothing happens.
        /// </summary>
        public void Tick(string text, bool check)
        {
            foreach (CheckBox box in AllControls(Panel).OfType<CheckBox>().Where(c => c.Text == text))
                box.Checked = check;
        }

        /// <summary>
        /// Walks the tree depth first, yielding each control before its children.
        /// </summary>
        public static IEnumerable<Control> AllControls(Control root)
        {
            foreach (Control c in root.Controls)
            {
                yield return c;
                foreach (Control inner in AllControls(c))
                    yield return inner;
            }
        }

        /// <summary>
        /// Builds one log record; for example, Record(1, "100:200:0", 62.5f, "1:0:0") gives
        /// "{\ntime: 1,\nframerateInfo: 100:200:0, 62.5\npositionInfo:
        /// 100:200:0,1\ncameraLookAtInfo: 100:200:0,1:0:0\n}\n". Numbers are formatted with the
        /// culture current when it runs, and withFrameRate false leaves out the framerateInfo line.
        /// </summary>
        public static string Record(float time, string position, float frameRate, string direction, bool withFrameRate = true)
        {
            return "{\ntime: " + time + ",\n" + (withFrameRate ? "framerateInfo: " + position + ", " + frameRate + "\n" : "")
                + "positionInfo: " + position + "," + time + "\ncameraLookAtInfo: " + position + "," + direction + "\n}\n";
        }

        /// <summary>
        /// Three records at times 1, 2 and 3 with frame rates 62.5, 45 and 20, which fall into
        /// three different colour ranges in the drawing test.
        /// </summary>
        public static readonly string Log = Record(1, "100:200:0", 62.5f, "1:0:0") + Record(2, "150:200:0", 45, "0:1:0") + Record(3, "200:250:0", 20, "0:0:1");
    }

    public class PluginTests
    {
        [Fact]
        public void PluginAddsItsButtonAndPanelWhichWorkOnlyWithAScene()
        {
            // Counted before the fixture exists, so the test can check that the plug-in adds
            // exactly one button and removes it again on Dispose.
            int buttons = EditorManager.GUI.MainToolBar.Items.Count;
            using (var host = new PluginFixture())
            {
                Assert.Equal(buttons + 1, EditorManager.GUI.MainToolBar.Items.Count);
                Assert.NotNull(host.Button.Image);
                Assert.True(host.Panel.IsHidden);
                Assert.False(host.Panel.Enabled);

                EditorManager.Scene = new IScene();
                Assert.True(host.Panel.Enabled);
                host.Button.PerformClick();
                Assert.False(host.Panel.IsHidden);
                // Rendering follows the panel's visibility, not just the presence of a scene.
                Assert.True(host.Panel.RenderingEnabled());
                host.Button.PerformClick();
                Assert.True(host.Panel.IsHidden);
                Assert.False(host.Panel.RenderingEnabled());

                // Dropping the scene disables the button too, not only the panel.
                EditorManager.Scene = null;
                Assert.False(host.Button.Enabled);
            }
            Assert.Equal(buttons, EditorManager.GUI.MainToolBar.Items.Count);
        }

        [Fact]
        public void LogBecomesAPlaythroughAndBadLogsAreRefused()
        {
            using (var host = new PluginFixture())
            {
                Playthrough playthrough = host.Add("run1", PluginFixture.Log);
                // Each record in Log becomes one data entry holding its three metrics.
                Assert.Equal(new[] { 1f, 2f, 3f }, playthrough.Data.Select(d => d.Time));
                Assert.Equal(3, playthrough.Data[0].MetricList.Count);
                Assert.Same(playthrough, host.Plugin.LoadedPlaythroughs["run1"]);

                List<string> errors;
                // One unknown metric key refuses the whole log: the result is null and the single
                // error names the key.
                Assert.Null(host.Plugin.AddPlaythrough("bad", new MemoryStream(Encoding.ASCII.GetBytes(PluginFixture.Log + "{\ntime: 4,\nhealthInfo: 3\n}\n")), true, out errors));
                Assert.Contains("healthInfo", Assert.Single(errors));
                // A record cut off before its closing brace gives a parse error instead of a
                // partial playthrough.
                Assert.Null(host.Plugin.AddPlaythrough("cut", new MemoryStream(Encoding.ASCII.GetBytes(PluginFixture.Log + "{\ntime: 4,\n")), true, out errors));
                Assert.StartsWith("Error parsing metrics data", Assert.Single(errors));
                // A name already loaded is refused, and the refused adds left nothing behind, so
                // only run1 stays loaded.
                Assert.Null(host.Plugin.AddPlaythrough("run1", new MemoryStream(Encoding.ASCII.GetBytes(PluginFixture.Log)), true, out errors));
                Assert.Equal(new[] { "run1" }, host.Plugin.LoadedPlaythroughs.Keys);

                // A log's dot decimals read the same on a machine whose locale writes a comma.
                CultureInfo culture = CultureInfo.CurrentCulture;
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                try
                {
                    // The casts below rely on MetricList keeping the record's order: frame rate,
                    // position, then look-at.
                    Playthrough dotted = host.Add("dotted", "{\ntime: 1.5,\nframerateInfo: 100.5:200:0, 62.5\npositionInfo: 100.5:200:0,1.5\ncameraLookAtInfo: 100.5:200:0,0.5:0:0\n}\n");
                    Assert.Equal(1.5f, dotted.Data[0].Time);
                    Assert.Equal(62.5f, ((FramerateMetric.FrameRateData)dotted.Data[0].MetricList[0]).FrameRate);
                    Assert.Equal(100.5f, ((PositionTraceMetric.PositionData)dotted.Data[0].MetricList[1]).Position.X);
                    Assert.Equal(0.5f, ((CameraLookAtMetric.LookAtData)dotted.Data[0].MetricList[2]).Direction.X);
                }
                finally
                {
                    // Restored in finally so that a failed assertion does not leave this thread in
                    // the German culture for later tests.
                    CultureInfo.CurrentCulture = culture;
                }
            }
        }

        [Fact]
        public void FrameDrawsTheMetricsInTheSettingsColours()
        {
            using (var host = new PluginFixture())
            {
                host.Open();
                host.Add("run1", PluginFixture.Log);
                List<DrawnPrimitive> frame = host.Frame();

                // Each frame-rate value is drawn as 3D text in the colour of the settings range it
                // falls in: 62.5, 45 and 20 land in three different ranges.
                Assert.Equal(new[] { "62.5:" + VisionColors.RGB(0, 255, 255), "45:" + VisionColors.RGB(255, 255, 0), "20:" + VisionColors.RGB(255, 0, 0) },
                    frame.Where(p => p.Kind == "Text3D").Select(p => p.Text + ":" + p.Color));
                uint[] crosses = frame.Where(p => p.Kind == "Cross").Select(p => p.Color).ToArray();
                // Only the first and third crosses are checked, green for the start and red for
                // the third record.
                Assert.Equal(new[] { VisionColors.RGB(0, 255, 0), VisionColors.RGB(255, 0, 0) }, new[] { crosses[0], crosses[2] });
                DrawnPrimitive arrow = frame.First(p => p.Kind == "Arrow");
                // The first record stands at 100:200:0 looking along 1:0:0, so its arrow is
                // expected to end at X 200.
                Assert.Equal(200f, arrow.End.X);
                Assert.Equal(VisionColors.RGB(0, 0, 255), arrow.Color);

                // A value in a hidden range draws nothing.
                EditorPlugin.MetricSettingsXmlFile.Root.Element("DisplaySettings").Elements().First().Elements("Range").Last().SetAttributeValue("display", "false");
                // The flag makes the next frame read the edited settings; without it, the 20 would
                // still be drawn.
                EditorPlugin.SettingsUpdated = true;
                Assert.DoesNotContain(host.Frame(), p => p.Text == "20");

                // Hiding the panel stops all drawing even though the playthrough stays loaded.
                host.Button.PerformClick();
                Assert.Empty(host.Frame());
            }
        }

        [Fact]
        public void TogglingRemovingAndClearingStopTheDrawing()
        {
            using (var host = new PluginFixture())
            {
                host.Open();
                host.Add("run1", PluginFixture.Log);
                host.Add("run2", PluginFixture.Record(1, "0:0:0", 55, "1:0:0"));
                // run1 has three records and run2 has one; each record draws one text and one
                // cross, so 4 + 4 = 8.
                Assert.Equal(8, host.Frame().Count(p => p.Kind == "Text3D" || p.Kind == "Cross"));

                // The frame-rate check box controls all Text3D output, because the frame rates are
                // the only texts drawn.
                host.Tick("Frame Rate", false);
                Assert.DoesNotContain(host.Frame(), p => p.Kind == "Text3D");
                host.Tick("Frame Rate", true);
                // Unticking a playthrough's own check box removes it from RenderedPlaythroughs but
                // not from LoadedPlaythroughs.
                host.Tick("run1", false);
                Assert.Equal(new[] { "55" }, host.Frame().Where(p => p.Kind == "Text3D").Select(p => p.Text));
                Assert.Equal(new[] { "run2" }, host.Panel.RenderedPlaythroughs.Select(p => p.Name));
                host.Tick("run1", true);
                Assert.Equal(4, host.Frame().Count(p => p.Kind == "Text3D"));

                // The test expects Remove to drop run1 while run2 stays loaded and drawn.
                PluginFixture.AllControls(host.Panel).OfType<Button>().First(b => b.Text == "Remove").PerformClick();
                Assert.Equal(new[] { "run2" }, host.Plugin.LoadedPlaythroughs.Keys);
                Assert.Equal(new[] { "55" }, host.Frame().Where(p => p.Kind == "Text3D").Select(p => p.Text));

                // Clear All empties the loaded set, the rendered set and the frame together.
                PluginFixture.AllControls(host.Panel).OfType<Button>().First(b => b.Text == "Clear All").PerformClick();
                Assert.Empty(host.Plugin.LoadedPlaythroughs);
                Assert.Empty(host.Frame());
                Assert.Empty(host.Panel.RenderedPlaythroughs);
            }
        }

        [Fact]
        public void SavedPlaythroughsLoadBackAndDuplicatesAreReported()
        {
            using (var host = new PluginFixture())
            {
                host.Open();
                host.Add("run1", PluginFixture.Log);
                byte[] saved = host.Plugin.SavePlaythroughs();
                List<string> errors;
                // Loading a saved run1 while run1 is still loaded reports one duplicate error
                // instead of throwing.
                host.Plugin.LoadPlaythroughs(saved, out errors);
                Assert.Contains("already been loaded", Assert.Single(errors));

                host.Plugin.ClearAllPlaythroughs();
                host.Plugin.LoadPlaythroughs(saved, out errors);
                Assert.Empty(errors);
                // The frame rates survive the save and load round trip unchanged.
                Playthrough loaded = host.Plugin.LoadedPlaythroughs["run1"];
                Assert.Equal(new[] { 62.5f, 45f, 20f }, loaded.Data.Select(d => ((FramerateMetric.FrameRateData)d.MetricList[0]).FrameRate));
                // A loaded playthrough is drawn at once: one arrow for each of its three records.
                Assert.Equal(3, host.Frame().Count(p => p.Kind == "Arrow"));
                // Malformed XML throws, rather than being reported through the errors list.
                Assert.ThrowsAny<Exception>(() => host.Plugin.LoadPlaythroughs(Encoding.ASCII.GetBytes("<ArrayOfPlaythrough>"), out errors));
            }
        }
    }

    public class ReportTests
    {
        static Report Parse(string xml)
        {
            return Report.ParseFromXElement(XElement.Parse(xml));
        }

        [Fact]
        public void ReportsComputeOverTheRenderedPlaythroughs()
        {
            using (var host = new PluginFixture())
            {
                host.Open();
                // A fourth record at time 4 with no framerateInfo line is added, so frame-rate
                // aggregates must skip it.
                host.Add("run1", PluginFixture.Log + PluginFixture.Record(4, "0:0:0", 0, "1:0:0", withFrameRate: false));

                Report summary = Parse("<Chart name='S'><Description type='Table' calculation='All'/><Column metricId='name'/><Column metricId='framerateInfo' function='avg'/><Column metricId='time' function='max'/></Chart>");
                summary.MetricsPanel = host.Panel;
                DataTable table = summary.GetReportData();
                // A TimeId column is added after Name even though the definition does not request
                // it.
                Assert.Equal(new[] { "Name", "TimeId", "Avg(Frame Rate)", "Max(Time)" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                DataRow row = Assert.Single(table.Rows.Cast<DataRow>());
                // Only the three records that have a frame rate count: (62.5 + 45 + 20) / 3 =
                // 42.5, where dividing by four would give 31.875.
                Assert.Equal(42.5, Convert.ToDouble(row["Avg(Frame Rate)"]), 3);
                // The record without a frame rate still counts for time, so the maximum is 4.
                Assert.Equal(4.0, Convert.ToDouble(row["Max(Time)"]));

                // Without a function, a column gives one row per record instead of one summary
                // row.
                Report perRecord = Parse("<Chart name='P'><Description type='Table' calculation='All'/><Column metricId='framerateInfo'/><Column metricId='positionInfo'/></Chart>");
                perRecord.MetricsPanel = host.Panel;
                table = perRecord.GetReportData();
                Assert.Equal(4, table.Rows.Count);
                Assert.Equal(62.5f, table.Rows[0]["Frame Rate"]);
                // The record without a frame rate gets DBNull in that column, not zero.
                Assert.Equal(DBNull.Value, table.Rows[3]["Frame Rate"]);
                Assert.Equal("0:0:0", table.Rows[3]["Position"].ToString());

                host.Tick("run1", false);
                // Passing true rebuilds the table from the current rendered set, which is now
                // empty, so there are no columns.
                Assert.Empty(perRecord.GetReportData(true).Columns);
                // Without the argument, the table built last is returned again as the same
                // instance.
                Assert.Same(perRecord.GetReportData(), perRecord.GetReportData());
                // This throws inside Parse already, because a chart with no Column element is
                // refused.
                Assert.Throws<Exception>(() => Parse("<Chart name='N'><Description type='Table' calculation='All'/></Chart>").GetReportData());
            }
        }

        [Fact]
        public void ReportDefinitionsParseWriteBackAndRefuseWhatIsMissing()
        {
            Report grid = Parse("<Chart name='G'><Description type='Chart' calculation='GridBased' boxsize='64'/><Column metricId='time'/><Column metricId='framerateInfo' function='avg'/></Chart>");
            XElement written = grid.ToXElement();
            Report again = Report.ParseFromXElement(written);
            // Writing, parsing and writing again yields the same XML text, so ToXElement keeps
            // every attribute it reads.
            Assert.Equal(written.ToString(), again.ToXElement().ToString());
            Assert.Equal(64, again.BoxSize);
            // Each entry in Columns is an array whose first item is the metricId.
            Assert.Equal(new[] { "time", "framerateInfo" }, again.Columns.Select(c => c[0]));

            // In order, these cases lack a name, lack a Description, use an unknown type, use
            // GridBased without boxsize, have no Column, and have a Column without a metricId;
            // each throws a plain Exception.
            foreach (var broken in new[] {
                "<Chart><Description type='Table' calculation='All'/><Column metricId='time'/></Chart>",
                "<Chart name='x'><Column metricId='time'/></Chart>",
                "<Chart name='x'><Description type='Pie' calculation='All'/><Column metricId='time'/></Chart>",
                "<Chart name='x'><Description type='Table' calculation='GridBased'/><Column metricId='time'/></Chart>",
                "<Chart name='x'><Description type='Table' calculation='All'/></Chart>",
                "<Chart name='x'><Description type='Table' calculation='All'/><Column function='avg'/></Chart>" })
                Assert.StartsWith("Cannot generate the", Assert.Throws<Exception>(() => Parse(broken)).Message);
            // A Report built empty cannot be written back to XML.
            Assert.Throws<Exception>(() => new Report().ToXElement());
        }
    }

    public class MetricDataTests
    {
        /// <summary>
        /// Joins the lines with "\n" and adds no trailing newline, so the last line ends at the end
        /// of the stream.
        /// </summary>
        static Stream Lines(params string[] lines)
        {
            return new MemoryStream(Encoding.ASCII.GetBytes(string.Join("\n", lines)));
        }

        [Fact]
        public void EachMetricReadsItsLineFormat()
        {
            // The lines' dot decimals must read the same under a locale with a decimal comma.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var frameRate = new FramerateMetric();
                // A frame-rate line is position, rate and an optional third field; the second line
                // shows that the third field can be left out.
                frameRate.PopulateData(Lines("828.0:5120.0:216.0,60.5898,200", "1:2:3,30"));
                Assert.Equal(new[] { 60.5898f, 30f }, frameRate.Data.Select(d => d.FrameRate));
                Assert.Equal(5120f, frameRate.Data[0].Position.Y);

                var position = new PositionTraceMetric();
                position.PopulateData(Lines("1:2:3,2", "4:5:6.5,6"));
                // Start and end times come from the first and last lines, so here they are 2 and
                // 6.
                Assert.Equal(new[] { 2f, 6f }, new[] { position.mStartTime, position.mEndTime });
                Assert.Equal(6.5f, position.Data[1].Position.Z);

                var lookAt = new CameraLookAtMetric();
                lookAt.PopulateData(Lines("1:2:3,0:0:0.5"));
                Assert.Equal(0.5f, lookAt.Data[0].Direction.Z);

                // A bad coordinate throws a plain Exception, while a bad rate, at the next line,
                // throws FormatException; the failure type depends on which field is bad.
                Assert.Throws<Exception>(() => new CameraLookAtMetric().PopulateData(Lines("1:2:x,0:0:1")));
                Assert.Throws<FormatException>(() => new FramerateMetric().PopulateData(Lines("1:2:3,fast")));
                // The message quotes the position text exactly as it was given.
                Assert.Equal("Failed to parse position (1:2:x)", Assert.Throws<Exception>(() => new FramerateMetric.FrameRateData().Parse("1:2:x, 60")).Message);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SettingsColoursParseAsComponentsNamesOrHex()
        {
            // With four components, alpha comes last: "255, 172, 0, 128" is red 255, green 172,
            // blue 0, alpha 128.
            Assert.Equal(System.Drawing.Color.FromArgb(128, 255, 172, 0), DataHelper.GetColorFromString("255, 172, 0, 128"));
            // Three components give an opaque colour with alpha 255.
            Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 255, 255), DataHelper.GetColorFromString("0,255,255"));
            // A named colour is compared by ToArgb, because System.Drawing Color equality also
            // compares the name.
            Assert.Equal(System.Drawing.Color.Red.ToArgb(), DataHelper.GetColorFromString("Red").ToArgb());
            Assert.Equal(System.Drawing.Color.FromArgb(255, 16, 32, 48), DataHelper.GetColorFromString("#102030"));
            // Two components are too few and throw FormatException.
            Assert.Throws<FormatException>(() => DataHelper.GetColorFromString("1,2"));
        }
    }
}
