using System.ComponentModel;
using System.Windows.Forms;

namespace MirrorFs
{
    public class frmOpenedFiles : Form
    {
        private IContainer components;

        private ListBox lstFiles;

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmOpenedFiles));
            this.lstFiles = new ListBox();
            base.SuspendLayout();
            resources.ApplyResources(this.lstFiles, "lstFiles");
            this.lstFiles.Name = "lstFiles";
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.lstFiles);
            base.Name = "frmOpenedFiles";
            base.ResumeLayout(false);
        }

        public frmOpenedFiles(Drive drive)
        {
            this.InitializeComponent();
            this.Text = this.Text + " - " + drive.DriveLetter + ":\\ (" + drive.Source + ")";
            this.lstFiles.Items.AddRange(drive.Dokan.OpenedFiles);
        }
    }
}
