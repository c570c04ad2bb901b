/*
 * Modal progress dialog that runs a given Action on the UI thread as soon as it is shown, keeps
 * whatever the Action throws in Exception and then closes itself. The Action may call SetProgress
 * meanwhile. Because the message loop is busy with the Action, each update repaints by hand.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ABPMDataConverter
{
    public class FormProgress : Form
    {
        private System.ComponentModel.IContainer components = null;
        private ProgressBar progressBar;

        /// <summary>
        /// Runs once the dialog is shown, on the dialog's own thread, so it may open message boxes.
        /// </summary>
        internal Action Action { get; set; }

        /// <summary>
        /// What Action threw, or null; the dialog closes either way.
        /// </summary>
        internal Exception Exception { get; private set; }

        public FormProgress()
        {
            InitializeComponent();
        }

        private void FormProgress_Shown(object sender, EventArgs e)
        {
            // Paints the dialog before the Action takes over the thread.
            this.Refresh();
            try
            {
                this.Action();
            }
            catch (Exception ex)
            {
                this.Exception = ex;
            }
            this.Close();
        }

        internal void SetProgress(int percent)
        {
            // Value must lie between the bar's Minimum and Maximum, 0 and 100 by default, or the
            // setter throws.
            this.progressBar.Value = percent;
            this.Refresh();
        }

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
            this.progressBar = new ProgressBar();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Location = new Point(12, 12);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(276, 23);
            this.progressBar.TabIndex = 0;
            // 
            // FormProgress
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(300, 47);
            this.ControlBox = false;
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "FormProgress";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Progress";
            this.Shown += new EventHandler(this.FormProgress_Shown);
            this.ResumeLayout(false);
        }
    }
}
