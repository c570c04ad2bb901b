using System;
using System.Drawing;
using System.Windows.Forms;

namespace ABPMDataConverter
{
	public class FormAbout : Form
	{
        private System.ComponentModel.IContainer components = null;
        private Label labelTitle;
        private Button buttonClose;
        private Label labelVersion;
        private Label labelCompany;
        private PictureBox pictIcon;

        public FormAbout()
		{
			InitializeComponent();
		}

		private void FormAbout_Load(object sender, EventArgs e)
		{
            // Overrides the designer's FixedSingle border and hides the control box, so only the
            // OK button closes the form.
            FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;

            string[] splitVer = Application.ProductVersion.Split('.');

            pictIcon.Image = Icon.ToBitmap();
            labelTitle.Text = Application.ProductName;
            labelVersion.Text = "Ver." + splitVer[0] + "." + splitVer[1] + "." + splitVer[2];
            // "&" is doubled so the label shows it instead of treating it as a mnemonic prefix.
            labelCompany.Text = Application.CompanyName.Replace("&", "&&");
        }
			
		private void buttonClose_Click(object sender, EventArgs e)
		{
			this.Close();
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
            this.labelTitle = new Label();
            this.buttonClose = new Button();
            this.labelVersion = new Label();
            this.labelCompany = new Label();
            this.pictIcon = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Location = new Point(50, 8);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new Size(35, 12);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = "label1";
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = AnchorStyles.Bottom;
            this.buttonClose.Location = new Point(83, 84);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new Size(75, 23);
            this.buttonClose.TabIndex = 2;
            this.buttonClose.Text = "OK";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new EventHandler(this.buttonClose_Click);
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new Point(50, 32);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new Size(35, 12);
            this.labelVersion.TabIndex = 3;
            this.labelVersion.Text = "label2";
            // 
            // labelCompany
            // 
            this.labelCompany.AutoSize = true;
            this.labelCompany.Location = new Point(50, 56);
            this.labelCompany.Name = "labelCompany";
            this.labelCompany.Size = new Size(35, 12);
            this.labelCompany.TabIndex = 4;
            this.labelCompany.Text = "label3";
            // 
            // pictIcon
            // 
            this.pictIcon.Location = new Point(12, 23);
            this.pictIcon.Name = "pictIcon";
            this.pictIcon.Size = new Size(32, 32);
            this.pictIcon.TabIndex = 1;
            this.pictIcon.TabStop = false;
            // 
            // FormAbout
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(241, 119);
            this.Controls.Add(this.labelCompany);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.pictIcon);
            this.Controls.Add(this.labelTitle);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAbout";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Version";
            this.Load += new EventHandler(this.FormAbout_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
	}
}
