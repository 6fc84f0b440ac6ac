using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MirrorFs
{
    public class frmStrings : Form
    {
        private IContainer components;

        public Label lblPathNotExists;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmStrings));
            this.lblPathNotExists = new Label();
            base.SuspendLayout();
            resources.ApplyResources(this.lblPathNotExists, "lblPathNotExists");
            this.lblPathNotExists.Name = "lblPathNotExists";
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.lblPathNotExists);
            base.Name = "frmStrings";
            this.Opacity = 0.0;
            this.ShowInTaskbar = false;
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public frmStrings()
        {
            this.InitializeComponent();
            base.Visible = false;
        }
    }
}
