/*
 * Builds a docked panel from four groups: a button row, one check box per display setting, a
 * playthrough list and a report grid fed by the settings file. Ticking a metric or a playthrough
 * becomes render-state updates on mEditorPlugin for each playthrough and metric pair involved.
 * Each change to the playthrough list reruns the selected report over the ticked playthroughs. The
 * constructor reads only EditorPlugin's static settings, but every handler calls through
 * mEditorPlugin, so that field must be set before the user clicks anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using CSharpFramework.Docking;

namespace MetricsPanelPlugin
{
    /// <summary>
    /// The plug-in's panel: adds playthroughs from metrics logs, turns metric types and
    /// playthroughs on and off, removes, clears, saves and loads them, and shows the reports of the
    /// settings file for the rendered playthroughs.
    /// </summary>
    public class MetricsPanel : DockableForm
    {
        /// <summary>
        /// Never assigned in this class; each button and check-box handler dereferences it.
        /// </summary>
        public EditorPlugin mEditorPlugin;

        private Panel mPlaythroughItems;
        /// <summary>
        /// Rows in display order. A row's index sets its Top as 4 + 24 * index.
        /// </summary>
        private List<Item> mPlaythroughs = new List<Item>();
        /// <summary>
        /// Filled in step with mReportList's items, so SelectedIndex picks the matching report.
        /// </summary>
        private List<Report> mReports = new List<Report>();
        private ComboBox mReportList;
        private DataGridView mReportGrid;

        public MetricsPanel(Control dockingArea)
            : base(dockingArea)
        {
            Text = "Metrics";

            mReportGrid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
            mReportList = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
            foreach (var reportXml in EditorPlugin.MetricSettingsXmlFile.Root.Element("Reports").Elements())
            {
                Report report = Report.ParseFromXElement(reportXml);
                report.MetricsPanel = this;
                mReports.Add(report);
                mReportList.Items.Add(report.ReportName);
            }
            // Nothing is selected at first (SelectedIndex -1), so the grid stays empty until a
            // report is picked.
            mReportList.SelectedIndexChanged += (s, e) => RefreshReport();
            GroupBox reports = new GroupBox { Text = "Reports", Dock = DockStyle.Fill };
            reports.Controls.Add(mReportGrid);
            // Added after the grid, so the Top-docked list is laid out first and the Fill grid
            // takes what is left.
            reports.Controls.Add(mReportList);

            mPlaythroughItems = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            GroupBox playthroughs = new GroupBox { Text = "Playthroughs", Dock = DockStyle.Top, Height = 150 };
            playthroughs.Controls.Add(mPlaythroughItems);

            // The caption takes 24 pixels and each metric type takes 24 more: three types give 24
            // + 72 = 96.
            GroupBox metrics = new GroupBox { Text = "Metrics", Dock = DockStyle.Top, Height = 24 + 24 * EditorPlugin.MetricTypes.Count };
            int top = 18;
            foreach (var name in MetricNames)
            {
                // name.Value is the metric id, which MetricItem_CheckChanged reads back from
                // item.Value.
                Item metricItem = new Item(top, 8, 260, name.Key, true, name.Value);
                metricItem.CheckChanged += MetricItem_CheckChanged;
                metrics.Controls.Add(metricItem.ItemCheckBox);
                top += 24;
            }

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 64 };
            buttons.Controls.Add(NewButton("Add Log...", AddLog_Click));
            buttons.Controls.Add(NewButton("Clear All", ClearAll_Click));
            buttons.Controls.Add(NewButton("Save...", Save_Click));
            buttons.Controls.Add(NewButton("Load...", Load_Click));

            // Controls added later dock first, so from the top come the buttons, then metrics,
            // then playthroughs, and the Fill reports group takes the rest.
            Controls.Add(reports);
            Controls.Add(playthroughs);
            Controls.Add(metrics);
            Controls.Add(buttons);
        }

        private static Button NewButton(string text, EventHandler click)
        {
            Button button = new Button { Text = text, Width = 90 };
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Metric display names of the settings file, each with its metric id.
        /// </summary>
        public Dictionary<string, string> MetricNames
        {
            get
            {
                // Re-read from the XML on each access. A repeated name makes ToDictionary throw
                // ArgumentException, and a child missing name or id throws NullReferenceException.
                return EditorPlugin.MetricSettingsXmlFile.Root.Element("DisplaySettings").Elements()
                    .ToDictionary(e => e.Attribute("name").Value, e => e.Attribute("id").Value);
            }
        }

        /// <summary>
        /// The playthroughs whose box is ticked.
        /// </summary>
        public List<Playthrough> RenderedPlaythroughs
        {
            // Follows mPlaythroughs' order. Each Value is the Playthrough that
            // AddPlaythroughToList stored.
            get { return mPlaythroughs.Where(i => i.IsChecked).Select(i => (Playthrough)i.Value).ToList(); }
        }

        /// <summary>
        /// Metrics are drawn while the panel is enabled (a scene is open) and shown.
        /// </summary>
        public bool RenderingEnabled()
        {
            return Enabled && !IsHidden;
        }

        public void AddPlaythroughToList(string name, Playthrough playthrough)
        {
            // Rows are 24 pixels apart from y = 4, so the third playthrough (Count 2) goes at 52.
            Item item = new Item(4 + 24 * mPlaythroughs.Count, 4, 200, name, true, playthrough);
            item.CheckChanged += PlaythroughItem_CheckChanged;
            // The lambda captures this item, so the button removes its own row wherever that row
            // has moved.
            Button remove = NewButton("Remove", (s, e) => RemovePlaythrough(item));
            remove.Width = 64;
            remove.Top = item.ItemCheckBox.Top;
            remove.Left = 208;
            // The Tag carries the row's Remove button so RemovePlaythrough and its relayout loop
            // can find it.
            item.ItemCheckBox.Tag = remove;
            mPlaythroughs.Add(item);
            mPlaythroughItems.Controls.Add(item.ItemCheckBox);
            mPlaythroughItems.Controls.Add(remove);
            RefreshReport();
        }

        private void RemovePlaythrough(Item item)
        {
            // The plug-in is given the row's text, the name the playthrough was added under.
            mEditorPlugin.RemovePlaythrough(item.Text);
            mPlaythroughs.Remove(item);
            mPlaythroughItems.Controls.Remove(item.ItemCheckBox);
            mPlaythroughItems.Controls.Remove((Control)item.ItemCheckBox.Tag);
            // Later rows move up to close the gap: removing the first of three puts the others at
            // 4 and 28.
            for (int i = 0; i < mPlaythroughs.Count; i++)
            {
                mPlaythroughs[i].ItemCheckBox.Top = 4 + 24 * i;
                ((Control)mPlaythroughs[i].ItemCheckBox.Tag).Top = 4 + 24 * i;
            }
            RefreshReport();
        }

        private void MetricItem_CheckChanged(object sender, EventArgs e)
        {
            Item item = (Item)sender;
            string metricId = (string)item.Value;
            // The first element of a metric type's entry keys RenderedMetrics. The flag is kept
            // even with no playthrough ticked, so a row ticked later picks it up.
            mEditorPlugin.RenderedMetrics[EditorPlugin.MetricTypes[metricId][0]] = item.IsChecked;
            // Unticked playthroughs get no update here, because ticking one later applies the
            // current flags.
            foreach (Item playthrough in mPlaythroughs.Where(p => p.IsChecked))
                mEditorPlugin.UpdateRenderState(playthrough.Text, metricId, item.IsChecked);
        }

        private void PlaythroughItem_CheckChanged(object sender, EventArgs e)
        {
            Item item = (Item)sender;
            foreach (string metricId in EditorPlugin.MetricTypes.Keys)
                mEditorPlugin.UpdateRenderState(item.Text, metricId, item.IsChecked && mEditorPlugin.RenderedMetrics[EditorPlugin.MetricTypes[metricId][0]]);
            RefreshReport();
        }

        private void RefreshReport()
        {
            // With no selection the grid keeps its last data.
            if (mReportList.SelectedIndex >= 0)
                mReportGrid.DataSource = mReports[mReportList.SelectedIndex].GetReportData(true);
        }

        private static void ShowErrors(List<string> errors)
        {
            // An empty list shows nothing; otherwise every error goes into one warning box, one
            // per line.
            if (errors.Count > 0)
                MessageBox.Show(string.Join(Environment.NewLine, errors), "Metrics", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void AddLog_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog { Title = "Add a metrics log" };
            if (dialog.ShowDialog() != DialogResult.OK)
                return;
            List<string> errors;
            // The file name without its extension becomes both the playthrough's name and its row
            // text.
            string name = Path.GetFileNameWithoutExtension(dialog.FileName);
            using (FileStream stream = File.OpenRead(dialog.FileName))
            {
                // The stream closes when the using block ends, so AddPlaythrough has to read it
                // inside this call. A null result adds no row, but its errors are still shown.
                Playthrough playthrough = mEditorPlugin.AddPlaythrough(name, stream, true, out errors);
                if (playthrough != null)
                    AddPlaythroughToList(name, playthrough);
            }
            ShowErrors(errors);
        }

        private void ClearAll_Click(object sender, EventArgs e)
        {
            // The plug-in is emptied first. The check boxes are then disposed, and Controls.Clear
            // takes every row control, Remove buttons included, off the panel.
            mEditorPlugin.ClearAllPlaythroughs();
            foreach (Item item in mPlaythroughs)
                item.ItemCheckBox.Dispose();
            mPlaythroughs.Clear();
            mPlaythroughItems.Controls.Clear();
            RefreshReport();
        }

        private void Save_Click(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog { Title = "Save playthroughs", FileName = "Playthroughs.xml" };
            // Cancelling writes nothing; SavePlaythroughs returns the whole file as bytes.
            if (dialog.ShowDialog() == DialogResult.OK)
                File.WriteAllBytes(dialog.FileName, mEditorPlugin.SavePlaythroughs());
        }

        private void Load_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog { Title = "Load playthroughs" };
            if (dialog.ShowDialog() != DialogResult.OK)
                return;
            List<string> errors;
            // Any exception from reading or loading the file becomes a single error line shown in
            // the warning box.
            try
            {
                mEditorPlugin.LoadPlaythroughs(File.ReadAllBytes(dialog.FileName), out errors);
            }
            catch (Exception ex)
            {
                errors = new List<string> { "Cannot load playthroughs: " + ex.Message };
            }
            ShowErrors(errors);
        }
    }
}
