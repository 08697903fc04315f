/*
 * Builds the dialog's controls: a File menu and a Help menu, a toolbar whose buttons repeat the
 * File commands, and a details-view list with image, host, port and description columns. It also
 * creates XML open and save dialogs and a context menu for setting the default and removing a
 * target. Click events are wired to handlers in the other part of the class, and Insert and Delete
 * are the shortcuts for adding and removing a target. The context menu is created inside the
 * components container, so disposing the form also disposes the menu.
 */
namespace RCHostManaged
{
    partial class TargetManagerDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here. Controls added to Controls are
            // disposed by the base call that follows.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TargetManagerDialog));
            this.menuStripMain = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addTargetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeTargetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exportTargetListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importTargetListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutVisionTargetManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMain = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonAddTarget = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonRemoveTarget = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonExportTargetList = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonImportTargetList = new System.Windows.Forms.ToolStripButton();
            this.listViewTargets = new System.Windows.Forms.ListView();
            this.columnHeaderImage = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderHostName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderPort = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDescription = new System.Windows.Forms.ColumnHeader();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.contextMenuStripTarget = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.setAsDefaultTargetContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.removeTargetContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStripMain.SuspendLayout();
            this.toolStripMain.SuspendLayout();
            this.contextMenuStripTarget.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStripMain
            // 
            this.menuStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStripMain.Location = new System.Drawing.Point(0, 0);
            this.menuStripMain.Name = "menuStripMain";
            this.menuStripMain.Size = new System.Drawing.Size(395, 24);
            this.menuStripMain.TabIndex = 0;
            this.menuStripMain.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addTargetToolStripMenuItem,
            this.removeTargetToolStripMenuItem,
            this.toolStripSeparator1,
            this.exportTargetListToolStripMenuItem,
            this.importTargetListToolStripMenuItem,
            this.toolStripSeparator2,
            this.closeToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // addTargetToolStripMenuItem
            // 
            this.addTargetToolStripMenuItem.Name = "addTargetToolStripMenuItem";
            this.addTargetToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Insert;
            this.addTargetToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.addTargetToolStripMenuItem.Text = "Add Target";
            this.addTargetToolStripMenuItem.Click += new System.EventHandler(this.addTargetToolStripMenuItem_Click);
            // 
            // removeTargetToolStripMenuItem
            // 
            this.removeTargetToolStripMenuItem.Name = "removeTargetToolStripMenuItem";
            this.removeTargetToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.removeTargetToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.removeTargetToolStripMenuItem.Text = "Remove Target";
            this.removeTargetToolStripMenuItem.Click += new System.EventHandler(this.removeTargetToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(175, 6);
            // 
            // exportTargetListToolStripMenuItem
            // 
            this.exportTargetListToolStripMenuItem.Name = "exportTargetListToolStripMenuItem";
            this.exportTargetListToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.exportTargetListToolStripMenuItem.Text = "Export Target List";
            this.exportTargetListToolStripMenuItem.Click += new System.EventHandler(this.exportTargetListToolStripMenuItem_Click);
            // 
            // importTargetListToolStripMenuItem
            // 
            this.importTargetListToolStripMenuItem.Name = "importTargetListToolStripMenuItem";
            this.importTargetListToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.importTargetListToolStripMenuItem.Text = "Import Target List";
            this.importTargetListToolStripMenuItem.Click += new System.EventHandler(this.importTargetListToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(175, 6);
            // 
            // closeToolStripMenuItem
            // 
            this.closeToolStripMenuItem.Name = "closeToolStripMenuItem";
            this.closeToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.closeToolStripMenuItem.Text = "Close";
            this.closeToolStripMenuItem.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpToolStripMenuItem1,
            this.aboutVisionTargetManagerToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // helpToolStripMenuItem1
            // 
            this.helpToolStripMenuItem1.Name = "helpToolStripMenuItem1";
            this.helpToolStripMenuItem1.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.helpToolStripMenuItem1.Size = new System.Drawing.Size(229, 22);
            this.helpToolStripMenuItem1.Text = "Help";
            // 
            // aboutVisionTargetManagerToolStripMenuItem
            // 
            this.aboutVisionTargetManagerToolStripMenuItem.Name = "aboutVisionTargetManagerToolStripMenuItem";
            this.aboutVisionTargetManagerToolStripMenuItem.Size = new System.Drawing.Size(229, 22);
            this.aboutVisionTargetManagerToolStripMenuItem.Text = "About Vision Target Manager";
            // 
            // toolStripMain
            // 
            this.toolStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonAddTarget,
            this.toolStripButtonRemoveTarget,
            this.toolStripSeparator3,
            this.toolStripButtonExportTargetList,
            this.toolStripButtonImportTargetList});
            this.toolStripMain.Location = new System.Drawing.Point(0, 24);
            this.toolStripMain.Name = "toolStripMain";
            this.toolStripMain.Size = new System.Drawing.Size(395, 25);
            this.toolStripMain.TabIndex = 1;
            // 
            // toolStripButtonAddTarget
            // 
            this.toolStripButtonAddTarget.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonAddTarget.Image = global::RCHostManaged.Properties.Resources.target_add;
            this.toolStripButtonAddTarget.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonAddTarget.Name = "toolStripButtonAddTarget";
            this.toolStripButtonAddTarget.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonAddTarget.Text = "Add Target";
            this.toolStripButtonAddTarget.Click += new System.EventHandler(this.toolStripButtonAddTarget_Click);
            // 
            // toolStripButtonRemoveTarget
            // 
            this.toolStripButtonRemoveTarget.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonRemoveTarget.Image = global::RCHostManaged.Properties.Resources.target_delete;
            this.toolStripButtonRemoveTarget.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonRemoveTarget.Name = "toolStripButtonRemoveTarget";
            this.toolStripButtonRemoveTarget.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonRemoveTarget.Text = "Remove Target";
            this.toolStripButtonRemoveTarget.Click += new System.EventHandler(this.toolStripButtonRemoveTarget_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonExportTargetList
            // 
            this.toolStripButtonExportTargetList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonExportTargetList.Image = global::RCHostManaged.Properties.Resources.export;
            this.toolStripButtonExportTargetList.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonExportTargetList.Name = "toolStripButtonExportTargetList";
            this.toolStripButtonExportTargetList.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonExportTargetList.Text = "Export Target List";
            this.toolStripButtonExportTargetList.Click += new System.EventHandler(this.toolStripButtonExportTargetList_Click);
            // 
            // toolStripButtonImportTargetList
            // 
            this.toolStripButtonImportTargetList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonImportTargetList.Image = global::RCHostManaged.Properties.Resources.import;
            this.toolStripButtonImportTargetList.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonImportTargetList.Name = "toolStripButtonImportTargetList";
            this.toolStripButtonImportTargetList.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonImportTargetList.Text = "Import Target List";
            this.toolStripButtonImportTargetList.Click += new System.EventHandler(this.toolStripButtonImportTargetList_Click);
            // 
            // listViewTargets
            // 
            this.listViewTargets.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderImage,
            this.columnHeaderHostName,
            this.columnHeaderPort,
            this.columnHeaderDescription});
            this.listViewTargets.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewTargets.FullRowSelect = true;
            this.listViewTargets.GridLines = true;
            this.listViewTargets.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewTargets.Location = new System.Drawing.Point(0, 49);
            this.listViewTargets.MultiSelect = false;
            this.listViewTargets.Name = "listViewTargets";
            this.listViewTargets.Size = new System.Drawing.Size(395, 371);
            this.listViewTargets.TabIndex = 2;
            this.listViewTargets.UseCompatibleStateImageBehavior = false;
            this.listViewTargets.View = System.Windows.Forms.View.Details;
            this.listViewTargets.ItemActivate += new System.EventHandler(this.listViewTargets_ItemActivate);
            // 
            // columnHeaderImage
            // 
            this.columnHeaderImage.Text = "";
            this.columnHeaderImage.Width = 18;
            // 
            // columnHeaderHostName
            // 
            this.columnHeaderHostName.Text = "Target";
            this.columnHeaderHostName.Width = 114;
            // 
            // columnHeaderPort
            // 
            this.columnHeaderPort.Text = "Port";
            this.columnHeaderPort.Width = 48;
            // 
            // columnHeaderDescription
            // 
            this.columnHeaderDescription.Text = "Description";
            this.columnHeaderDescription.Width = 211;
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "xml";
            this.openFileDialog.Filter = "XML Target Lists|*.xml|All files|*.*";
            this.openFileDialog.Title = "Import Target List";
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "xml";
            this.saveFileDialog.FileName = "TargetList.xml";
            this.saveFileDialog.Filter = "XML Target Lists|*.xml|All files|*.*";
            this.saveFileDialog.Title = "Export Target List";
            // 
            // contextMenuStripTarget
            // 
            this.contextMenuStripTarget.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.setAsDefaultTargetContextMenuItem,
            this.toolStripSeparator4,
            this.removeTargetContextMenuItem});
            this.contextMenuStripTarget.Name = "contextMenuStripTarget";
            this.contextMenuStripTarget.Size = new System.Drawing.Size(185, 54);
            // 
            // setAsDefaultTargetContextMenuItem
            // 
            this.setAsDefaultTargetContextMenuItem.Name = "setAsDefaultTargetContextMenuItem";
            this.setAsDefaultTargetContextMenuItem.Size = new System.Drawing.Size(184, 22);
            this.setAsDefaultTargetContextMenuItem.Text = "Set As Default Target";
            this.setAsDefaultTargetContextMenuItem.Click += new System.EventHandler(this.setAsDefaultTargetContextMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(181, 6);
            // 
            // removeTargetContextMenuItem
            // 
            this.removeTargetContextMenuItem.Name = "removeTargetContextMenuItem";
            this.removeTargetContextMenuItem.Size = new System.Drawing.Size(184, 22);
            this.removeTargetContextMenuItem.Text = "Remove Target";
            this.removeTargetContextMenuItem.Click += new System.EventHandler(this.removeTargetContextMenuItem_Click);
            // 
            // TargetManagerDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(395, 420);
            this.Controls.Add(this.listViewTargets);
            this.Controls.Add(this.toolStripMain);
            this.Controls.Add(this.menuStripMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStripMain;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TargetManagerDialog";
            this.Text = "Vision Target Manager";
            this.menuStripMain.ResumeLayout(false);
            this.menuStripMain.PerformLayout();
            this.toolStripMain.ResumeLayout(false);
            this.toolStripMain.PerformLayout();
            this.contextMenuStripTarget.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStripMain;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addTargetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeTargetToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem exportTargetListToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importTargetListToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        private System.Windows.Forms.ToolStrip toolStripMain;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem aboutVisionTargetManagerToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton toolStripButtonAddTarget;
        private System.Windows.Forms.ToolStripButton toolStripButtonRemoveTarget;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton toolStripButtonExportTargetList;
        private System.Windows.Forms.ToolStripButton toolStripButtonImportTargetList;
        /// <summary>
        /// Single-selection, full-row list whose rows ReloadTargets rebuilds. Its column order must
        /// match the cell array built in CreateListViewItemForTarget.
        /// </summary>
        private System.Windows.Forms.ListView listViewTargets;
        private System.Windows.Forms.ColumnHeader columnHeaderImage;
        private System.Windows.Forms.ColumnHeader columnHeaderHostName;
        private System.Windows.Forms.ColumnHeader columnHeaderPort;
        private System.Windows.Forms.ColumnHeader columnHeaderDescription;
        /// <summary>
        /// Both file dialogs default to the .xml extension and an XML filter, and export suggests
        /// TargetList.xml as the file name.
        /// </summary>
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        /// <summary>
        /// Attached to the list view in the dialog's constructor, not in InitializeComponent.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip contextMenuStripTarget;
        private System.Windows.Forms.ToolStripMenuItem setAsDefaultTargetContextMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem removeTargetContextMenuItem;
    }
}
