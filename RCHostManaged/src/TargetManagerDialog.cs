/*
 * Shows the targets held by a TargetManager in a list and lets the user add, remove, import and
 * export them and pick a default. Each change is made on the manager first, and then ReloadTargets
 * rebuilds every row from the manager, so the list keeps no edits of its own. Each row's Tag
 * carries its Target, which SelectedTarget reads back. UpdateMenuAndToolbar runs after each reload
 * and each selection change. In SelectToConnect mode, activating a row closes the dialog with OK
 * so the caller can read SelectedTarget.
 */
using System;
using System.Windows.Forms;

namespace RCHostManaged
{
    public partial class TargetManagerDialog : Form
    {
        /// <summary>
        /// SelectToConnect is the first member, so it is the default for Mode. In ManageMode,
        /// activating a row does nothing.
        /// </summary>
        public enum TargetManagerMode
        {
            SelectToConnect,
            ManageMode
        }

        private TargetManager _TargetManager;
        private TargetManagerMode _Mode;

        /// <summary>
        /// The context menu and the selection handler are attached before the first load, so the
        /// enabled states are right from the start.
        /// </summary>
        public TargetManagerDialog(TargetManager TargetManager)
        {
            InitializeComponent();

            _TargetManager = TargetManager;
            listViewTargets.ContextMenuStrip = contextMenuStripTarget;
            listViewTargets.SelectedIndexChanged += new EventHandler(listViewTargets_SelectedIndexChanged);

            ReloadTargets();
            UpdateMenuAndToolbar();

            return;
        }

        /// <summary>
        /// The first cell is left empty for the narrow image column. The remaining cells follow the
        /// host, port and description columns in the designer's order.
        /// </summary>
        private ListViewItem CreateListViewItemForTarget(Target Target)
        {
            ListViewItem TargetNode = new ListViewItem(new string[] { "", Target.Hostname, Target.Port.ToString(), Target.Description });
            TargetNode.Tag = Target;

            return TargetNode; 
        }

        /// <summary>
        /// Clearing and re-adding every row drops the current selection, so the final
        /// UpdateMenuAndToolbar disables the items that need a selection. The default target is
        /// found by reference with ==, so it must be the very object the manager lists in Targets.
        /// </summary>
        private void ReloadTargets()
        {
            listViewTargets.SuspendLayout();
            listViewTargets.Items.Clear();

            foreach( Target Target in _TargetManager.Targets )
            {
                ListViewItem Node = CreateListViewItemForTarget(Target);

                if( Target == _TargetManager.DefaultTarget )
                {
                    Node.Font = new System.Drawing.Font(Node.Font, System.Drawing.FontStyle.Bold);
                }

                listViewTargets.Items.Add(Node);
            }

            listViewTargets.ResumeLayout();

            UpdateMenuAndToolbar();

            return;
        }

        /// <summary>
        /// Asks for confirmation only when targets already exist. Answering No, or cancelling the
        /// file dialog, leaves the list as it was.
        /// </summary>
        private void ImportTargetList()
        {
            if( _TargetManager.TargetCount > 0 )
            {
                if( MessageBox.Show("Importing a target list will replace your current targets! Continue?", "Continue?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.No )
                {
                    return;
                }
            }

            DialogResult DialogResult = openFileDialog.ShowDialog();

            if( DialogResult == DialogResult.OK )
            {
                // SetDefault saves the imported list, with its default, to the manager's own file.
                if( _TargetManager.LoadTargetList(openFileDialog.FileName) )
                {
                    _TargetManager.SetDefault(_TargetManager.DefaultTarget);
                }

                // The list is reloaded even when loading fails, showing whatever the manager now
                // holds.
                ReloadTargets();
                UpdateMenuAndToolbar();
            }
     
            return;
        }

        /// <summary>
        /// No confirmation is asked here. A false result from SaveTargetList is reported to the
        /// user with the chosen path.
        /// </summary>
        private void ExportTargetList()
        {
            DialogResult DialogResult = saveFileDialog.ShowDialog();

            if( DialogResult == DialogResult.OK )
            {
                if( !_TargetManager.SaveTargetList(saveFileDialog.FileName) )
                {
                    MessageBox.Show("The target list could not be saved to " + saveFileDialog.FileName + ".", "Export failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            return;
        }

        /// <summary>
        /// Keeps the menu, context menu and toolbar copies of each command in step. Remove and
        /// set-default need a selected row, and export needs at least one row, which lets their
        /// handlers rely on those conditions.
        /// </summary>
        private void UpdateMenuAndToolbar()
        {
            bool TargetSelected = listViewTargets.SelectedItems.Count > 0;
            bool TargetAvailable = listViewTargets.Items.Count > 0;

            removeTargetContextMenuItem.Enabled = TargetSelected;
            setAsDefaultTargetContextMenuItem.Enabled = TargetSelected;

            toolStripButtonRemoveTarget.Enabled = TargetSelected;
            removeTargetToolStripMenuItem.Enabled = TargetSelected;

            exportTargetListToolStripMenuItem.Enabled = TargetAvailable;
            toolStripButtonExportTargetList.Enabled = TargetAvailable;

            return;
        }

        /// <summary>
        /// Nothing is added when the create dialog is cancelled. Otherwise the values it returns
        /// are used as given.
        /// </summary>
        private void AddNewTarget()
        {
            TargetCreateDialog TargetCreateDialog = new TargetCreateDialog();
            DialogResult DialogResult = TargetCreateDialog.ShowDialog();

            if( DialogResult == DialogResult.OK )
            {
                _TargetManager.Add(new Target(TargetCreateDialog.Description, TargetCreateDialog.Hostname, TargetCreateDialog.Port));
                ReloadTargets();
            }

            return;
        }

        private void listViewTargets_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateMenuAndToolbar();
        }

        private void importTargetListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ImportTargetList();
        }

        private void toolStripButtonImportTargetList_Click(object sender, EventArgs e)
        {
            ImportTargetList();
        }

        private void listViewTargets_ItemActivate(object sender, EventArgs e)
        {
            // On a modal form, setting DialogResult closes the form, so activating a row ends the
            // dialog with OK.
            if( _Mode == TargetManagerMode.SelectToConnect )
            {
                this.DialogResult = DialogResult.OK;
            }

            return;
        }

        /// <summary>
        /// SelectedTarget is non-null here because this item is disabled whenever no row is
        /// selected.
        /// </summary>
        private void setAsDefaultTargetContextMenuItem_Click(object sender, EventArgs e)
        {
            _TargetManager.SetDefault(SelectedTarget);
            ReloadTargets();

            return;
        }

        private void removeTargetContextMenuItem_Click(object sender, EventArgs e)
        {
            _TargetManager.Remove(SelectedTarget);
            ReloadTargets();

            return;
        }

        private void toolStripButtonRemoveTarget_Click(object sender, EventArgs e)
        {
            _TargetManager.Remove(SelectedTarget);
            ReloadTargets();

            return;
        }

        /// <summary>
        /// Forwards to the toolbar handler, which ignores its arguments, so both paths remove the
        /// target the same way.
        /// </summary>
        private void removeTargetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            toolStripButtonRemoveTarget_Click(null, null);

            return;
        }

        private void toolStripButtonAddTarget_Click(object sender, EventArgs e)
        {
            AddNewTarget();

            return;
        }

        private void addTargetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddNewTarget();

            return;
        }

        private void exportTargetListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            toolStripButtonExportTargetList_Click(null, null);

            return;
        }

        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Cancel tells a caller that shows this dialog modally that no target was chosen.
            DialogResult = DialogResult.Cancel;

            return;
        }

        private void toolStripButtonExportTargetList_Click(object sender, EventArgs e)
        {
            ExportTargetList();

            return;
        }

        public TargetManagerMode Mode
        {
            get { return _Mode; }
            set { _Mode = value; }
        }

        /// <summary>
        /// Null when no row is selected. MultiSelect is off, so the first selected index is the
        /// only one.
        /// </summary>
        public Target SelectedTarget
        {
            get
            { 
                if( listViewTargets.SelectedIndices.Count > 0 )
                {
                    return listViewTargets.Items[listViewTargets.SelectedIndices[0]].Tag as Target;
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
