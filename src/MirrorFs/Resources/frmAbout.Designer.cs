using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace MirrorFs
{
    public class frmAbout : Form
    {
        private IContainer components;

        private Label lblName;

        private Button btnOK;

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmAbout));
            this.lblName = new Label();
            this.btnOK = new Button();
            base.SuspendLayout();
            resources.ApplyResources(this.lblName, "lblName");
            this.lblName.Name = "lblName";
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            resources.ApplyResources(this, "$this");
            base.AcceptButton = this.btnOK;
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.lblName);
            base.Controls.Add(this.btnOK);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "frmAbout";
            base.StartPosition = FormStartPosition.CenterParent;
            base.ResumeLayout(false);
        }

        public frmAbout()
        {
            this.InitializeComponent();
            AssemblyName name = typeof(frmAbout).Assembly.GetName();
            this.lblName.Text = name.Name + " " + name.Version;
        }
    }
}
