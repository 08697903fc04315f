/*
 * A fixed-size modal form that collects a hostname, a port (4223 by default) and an optional
 * description for a new target. Create Target validates the input and sets DialogResult to OK,
 * which closes the dialog. Cancel sets DialogResult to Cancel. The caller then reads the entered
 * values through the Hostname, Port and Description properties.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

namespace RCHostManaged
{
    public class TargetCreateDialog : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxHostname;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxPort;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxDescription;
        private System.Windows.Forms.Button buttonCreateTarget;
        private System.Windows.Forms.Button buttonCancel;

        public TargetCreateDialog()
        {
            InitializeComponent();

            // Give us some default text
            textBoxPort.Text = "4223";
        }

        /// <summary>
        /// Checks only that the hostname is not empty, so a string of spaces passes, and that the
        /// port is not 0. On a failed check it warns, focuses the offending box and leaves the
        /// dialog open.
        /// </summary>
        private void buttonCreateTarget_Click(object sender, EventArgs e)
        {
            // Hostname required
            if (Hostname.Length == 0)
            {
                MessageBox.Show("Please specify a valid hostname.", "Invalid Hostname", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                textBoxHostname.Focus();
                return;
            }
            // Port yields 0 for any text that is not a ushort, such as an empty box, "abc" or
            // "70000", so all of those end up here.
            if (Port <= 0 || Port > 65535)
            {
                MessageBox.Show("Please specify a valid port number (1-65536).", "Invalid Port", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                textBoxPort.Focus();
                return;
            }
            DialogResult = DialogResult.OK;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // The designer also gives this button DialogResult Cancel and makes it the form's
            // CancelButton, so pressing Escape comes here too.
            DialogResult = DialogResult.Cancel;
        }

        public string Hostname
        {
            get
            {
                return textBoxHostname.Text;
            }
        }

        public string Description
        {
            get
            {
                return textBoxDescription.Text;
            }
        }

        public ushort Port
        {
            get
            {
                ushort Port = 0;
                ushort.TryParse(textBoxPort.Text, out Port);
                return Port;
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TargetCreateDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxHostname = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxPort = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxDescription = new System.Windows.Forms.TextBox();
            this.buttonCreateTarget = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(124, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "IP Address or Hostname:";
            // 
            // textBoxHostname
            // 
            this.textBoxHostname.Location = new System.Drawing.Point(16, 30);
            this.textBoxHostname.Name = "textBoxHostname";
            this.textBoxHostname.Size = new System.Drawing.Size(235, 20);
            this.textBoxHostname.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(254, 13);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(29, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Port:";
            // 
            // textBoxPort
            // 
            this.textBoxPort.Location = new System.Drawing.Point(257, 30);
            this.textBoxPort.MaxLength = 5;
            this.textBoxPort.Name = "textBoxPort";
            this.textBoxPort.Size = new System.Drawing.Size(70, 20);
            this.textBoxPort.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(16, 67);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(109, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Description (optional):";
            // 
            // textBoxDescription
            // 
            this.textBoxDescription.Location = new System.Drawing.Point(19, 84);
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.Size = new System.Drawing.Size(308, 20);
            this.textBoxDescription.TabIndex = 5;
            // 
            // buttonCreateTarget
            // 
            this.buttonCreateTarget.Location = new System.Drawing.Point(157, 124);
            this.buttonCreateTarget.Name = "buttonCreateTarget";
            this.buttonCreateTarget.Size = new System.Drawing.Size(89, 23);
            this.buttonCreateTarget.TabIndex = 6;
            this.buttonCreateTarget.Text = "Create Target";
            this.buttonCreateTarget.UseVisualStyleBackColor = true;
            this.buttonCreateTarget.Click += new System.EventHandler(this.buttonCreateTarget_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(252, 124);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // TargetCreateDialog
            // 
            this.AcceptButton = this.buttonCreateTarget;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(339, 159);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonCreateTarget);
            this.Controls.Add(this.textBoxDescription);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBoxPort);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBoxHostname);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TargetCreateDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Create New Target";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
