/*
 * Main window whose Export and Import buttons hand the work to one ConvMain held for the window's
 * life. Init runs when the window loads and Term once it has closed, so every button click falls
 * between the two calls. The Version button shows an about box modally and disposes it afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ABPMDataConverter
{
    public class FormMain : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Button buttonExport;
        private Button buttonImport;
        private Button buttonVersion;
        private ConvMain m_convMain = new ConvMain();

        public FormMain()
        {
            InitializeComponent();
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
            // The caption comes from the assembly's product name, the same title Utility's message
            // boxes use.
            this.Text = Application.ProductName;
            m_convMain.Init();
        }

        private void FormMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            m_convMain.Term();
        }

        private void buttonExport_Click(object sender, EventArgs e)
        {
            m_convMain.Export();
        }

        private void buttonImport_Click(object sender, EventArgs e)
        {
            m_convMain.Import();
        }

        private void buttonVersion_Click(object sender, EventArgs e)
        {
            using (FormAbout form = new FormAbout())
            {
                form.ShowDialog(this);
            }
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
            this.buttonExport = new Button();
            this.buttonImport = new Button();
            this.buttonVersion = new Button();
            this.SuspendLayout();
            // 
            // buttonExport
            // 
            this.buttonExport.Location = new Point(12, 12);
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.Size = new Size(120, 40);
            this.buttonExport.TabIndex = 0;
            this.buttonExport.Text = "Export";
            this.buttonExport.UseVisualStyleBackColor = true;
            this.buttonExport.Click += new EventHandler(this.buttonExport_Click);
            // 
            // buttonImport
            // 
            this.buttonImport.Location = new Point(138, 12);
            this.buttonImport.Name = "buttonImport";
            this.buttonImport.Size = new Size(120, 40);
            this.buttonImport.TabIndex = 1;
            this.buttonImport.Text = "Import";
            this.buttonImport.UseVisualStyleBackColor = true;
            this.buttonImport.Click += new EventHandler(this.buttonImport_Click);
            // 
            // buttonVersion
            // 
            this.buttonVersion.Location = new Point(183, 64);
            this.buttonVersion.Name = "buttonVersion";
            this.buttonVersion.Size = new Size(75, 23);
            this.buttonVersion.TabIndex = 2;
            this.buttonVersion.Text = "Version";
            this.buttonVersion.UseVisualStyleBackColor = true;
            this.buttonVersion.Click += new EventHandler(this.buttonVersion_Click);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(270, 99);
            this.Controls.Add(this.buttonVersion);
            this.Controls.Add(this.buttonImport);
            this.Controls.Add(this.buttonExport);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FormMain";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Load += new EventHandler(this.FormMain_Load);
            this.FormClosed += new FormClosedEventHandler(this.FormMain_FormClosed);
            this.ResumeLayout(false);
        }
    }
}
