using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace MirrorFs
{
    public class frmMain : Form
    {
        private IContainer components;

        private NotifyIcon ntfMirrorFs;

        private ContextMenuStrip cntMirrorFs;

        private ToolStripMenuItem showWindowToolStripMenuItem;

        private ToolStripMenuItem exitToolStripMenuItem;

        private MenuStrip mnuStrip;

        private SplitContainer splitContainer1;

        private Button btnUnmap;

        private ListView lvwMapped;

        private ColumnHeader clmTarget;

        private ColumnHeader clmSource;

        private CheckBox chkNoIndexing;

        private CheckBox chkFakeEncryption;

        private CheckBox chkFakeCompressed;

        private CheckBox chkReadOnly;

        private GroupBox grpMountAsVirtual;

        private RadioButton rdNetworkShare;

        private RadioButton rdRemovableDevice;

        private RadioButton rdHD;

        private Button btnMap;

        private ComboBox cmbMountTo;

        private Label lblMountTo;

        private Button btnBrowseSource;

        private TextBox txtSource;

        private Label lblSource;

        private ToolStripMenuItem fileToolStripMenuItem;

        private ToolStripMenuItem registerInAutostartToolStripMenuItem;

        private ToolStripMenuItem deleteFromAutostartToolStripMenuItem;

        private ToolStripMenuItem helpToolStripMenuItem;

        private ToolStripMenuItem aboutToolStripMenuItem;

        private GroupBox grpBuffering;

        private NumericUpDown numBuffer;

        private Label lblBuffer;

        private WebBrowser wbbrowser;

        private CheckBox chkFixedAttributes;

        private CheckBox chkFixedFileTimes;

        private Button btnOpenedFiles;

        private bool closing;

        private bool hide;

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
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmMain));
            this.splitContainer1 = new SplitContainer();
            this.btnOpenedFiles = new Button();
            this.btnUnmap = new Button();
            this.lvwMapped = new ListView();
            this.clmTarget = new ColumnHeader();
            this.clmSource = new ColumnHeader();
            this.chkFixedFileTimes = new CheckBox();
            this.chkFixedAttributes = new CheckBox();
            this.wbbrowser = new WebBrowser();
            this.grpBuffering = new GroupBox();
            this.numBuffer = new NumericUpDown();
            this.lblBuffer = new Label();
            this.chkNoIndexing = new CheckBox();
            this.chkFakeEncryption = new CheckBox();
            this.chkFakeCompressed = new CheckBox();
            this.chkReadOnly = new CheckBox();
            this.grpMountAsVirtual = new GroupBox();
            this.rdNetworkShare = new RadioButton();
            this.rdRemovableDevice = new RadioButton();
            this.rdHD = new RadioButton();
            this.btnMap = new Button();
            this.cmbMountTo = new ComboBox();
            this.lblMountTo = new Label();
            this.btnBrowseSource = new Button();
            this.txtSource = new TextBox();
            this.lblSource = new Label();
            this.ntfMirrorFs = new NotifyIcon(this.components);
            this.cntMirrorFs = new ContextMenuStrip(this.components);
            this.showWindowToolStripMenuItem = new ToolStripMenuItem();
            this.exitToolStripMenuItem = new ToolStripMenuItem();
            this.mnuStrip = new MenuStrip();
            this.fileToolStripMenuItem = new ToolStripMenuItem();
            this.registerInAutostartToolStripMenuItem = new ToolStripMenuItem();
            this.deleteFromAutostartToolStripMenuItem = new ToolStripMenuItem();
            this.helpToolStripMenuItem = new ToolStripMenuItem();
            this.aboutToolStripMenuItem = new ToolStripMenuItem();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.grpBuffering.SuspendLayout();
            this.numBuffer.BeginInit();
            this.grpMountAsVirtual.SuspendLayout();
            this.cntMirrorFs.SuspendLayout();
            this.mnuStrip.SuspendLayout();
            base.SuspendLayout();
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            this.splitContainer1.Panel1.Controls.Add(this.btnOpenedFiles);
            this.splitContainer1.Panel1.Controls.Add(this.btnUnmap);
            this.splitContainer1.Panel1.Controls.Add(this.lvwMapped);
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            this.splitContainer1.Panel2.Controls.Add(this.chkFixedFileTimes);
            this.splitContainer1.Panel2.Controls.Add(this.chkFixedAttributes);
            this.splitContainer1.Panel2.Controls.Add(this.wbbrowser);
            this.splitContainer1.Panel2.Controls.Add(this.grpBuffering);
            this.splitContainer1.Panel2.Controls.Add(this.chkNoIndexing);
            this.splitContainer1.Panel2.Controls.Add(this.chkFakeEncryption);
            this.splitContainer1.Panel2.Controls.Add(this.chkFakeCompressed);
            this.splitContainer1.Panel2.Controls.Add(this.chkReadOnly);
            this.splitContainer1.Panel2.Controls.Add(this.grpMountAsVirtual);
            this.splitContainer1.Panel2.Controls.Add(this.btnMap);
            this.splitContainer1.Panel2.Controls.Add(this.cmbMountTo);
            this.splitContainer1.Panel2.Controls.Add(this.lblMountTo);
            this.splitContainer1.Panel2.Controls.Add(this.btnBrowseSource);
            this.splitContainer1.Panel2.Controls.Add(this.txtSource);
            this.splitContainer1.Panel2.Controls.Add(this.lblSource);
            resources.ApplyResources(this.btnOpenedFiles, "btnOpenedFiles");
            this.btnOpenedFiles.Name = "btnOpenedFiles";
            this.btnOpenedFiles.UseVisualStyleBackColor = true;
            this.btnOpenedFiles.Click += this.btnOpenedFiles_Click;
            resources.ApplyResources(this.btnUnmap, "btnUnmap");
            this.btnUnmap.Name = "btnUnmap";
            this.btnUnmap.UseVisualStyleBackColor = true;
            this.btnUnmap.Click += this.btnUnmap_Click;
            resources.ApplyResources(this.lvwMapped, "lvwMapped");
            this.lvwMapped.Columns.AddRange(new ColumnHeader[]
            {
                this.clmTarget,
                this.clmSource
            });
            this.lvwMapped.FullRowSelect = true;
            this.lvwMapped.GridLines = true;
            this.lvwMapped.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.lvwMapped.HideSelection = false;
            this.lvwMapped.Name = "lvwMapped";
            this.lvwMapped.UseCompatibleStateImageBehavior = false;
            this.lvwMapped.View = View.Details;
            this.lvwMapped.ItemSelectionChanged += this.lvwMapped_ItemSelectionChanged;
            resources.ApplyResources(this.clmTarget, "clmTarget");
            resources.ApplyResources(this.clmSource, "clmSource");
            resources.ApplyResources(this.chkFixedFileTimes, "chkFixedFileTimes");
            this.chkFixedFileTimes.Name = "chkFixedFileTimes";
            this.chkFixedFileTimes.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.chkFixedAttributes, "chkFixedAttributes");
            this.chkFixedAttributes.Name = "chkFixedAttributes";
            this.chkFixedAttributes.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.wbbrowser, "wbbrowser");
            this.wbbrowser.MinimumSize = new Size(20, 20);
            this.wbbrowser.Name = "wbbrowser";
            this.wbbrowser.ScriptErrorsSuppressed = true;
            resources.ApplyResources(this.grpBuffering, "grpBuffering");
            this.grpBuffering.Controls.Add(this.numBuffer);
            this.grpBuffering.Controls.Add(this.lblBuffer);
            this.grpBuffering.Name = "grpBuffering";
            this.grpBuffering.TabStop = false;
            resources.ApplyResources(this.numBuffer, "numBuffer");
            this.numBuffer.Maximum = new decimal(new int[]
            {
                1024000000,
                0,
                0,
                0
            });
            this.numBuffer.Name = "numBuffer";
            this.numBuffer.Value = new decimal(new int[]
            {
                32768,
                0,
                0,
                0
            });
            resources.ApplyResources(this.lblBuffer, "lblBuffer");
            this.lblBuffer.Name = "lblBuffer";
            resources.ApplyResources(this.chkNoIndexing, "chkNoIndexing");
            this.chkNoIndexing.Name = "chkNoIndexing";
            this.chkNoIndexing.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.chkFakeEncryption, "chkFakeEncryption");
            this.chkFakeEncryption.Name = "chkFakeEncryption";
            this.chkFakeEncryption.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.chkFakeCompressed, "chkFakeCompressed");
            this.chkFakeCompressed.Name = "chkFakeCompressed";
            this.chkFakeCompressed.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.chkReadOnly, "chkReadOnly");
            this.chkReadOnly.Name = "chkReadOnly";
            this.chkReadOnly.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.grpMountAsVirtual, "grpMountAsVirtual");
            this.grpMountAsVirtual.Controls.Add(this.rdNetworkShare);
            this.grpMountAsVirtual.Controls.Add(this.rdRemovableDevice);
            this.grpMountAsVirtual.Controls.Add(this.rdHD);
            this.grpMountAsVirtual.Name = "grpMountAsVirtual";
            this.grpMountAsVirtual.TabStop = false;
            resources.ApplyResources(this.rdNetworkShare, "rdNetworkShare");
            this.rdNetworkShare.Name = "rdNetworkShare";
            this.rdNetworkShare.TabStop = true;
            this.rdNetworkShare.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.rdRemovableDevice, "rdRemovableDevice");
            this.rdRemovableDevice.Name = "rdRemovableDevice";
            this.rdRemovableDevice.TabStop = true;
            this.rdRemovableDevice.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.rdHD, "rdHD");
            this.rdHD.Checked = true;
            this.rdHD.Name = "rdHD";
            this.rdHD.TabStop = true;
            this.rdHD.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.btnMap, "btnMap");
            this.btnMap.Name = "btnMap";
            this.btnMap.UseVisualStyleBackColor = true;
            this.btnMap.Click += this.btnMap_Click;
            resources.ApplyResources(this.cmbMountTo, "cmbMountTo");
            this.cmbMountTo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbMountTo.FormattingEnabled = true;
            this.cmbMountTo.Name = "cmbMountTo";
            resources.ApplyResources(this.lblMountTo, "lblMountTo");
            this.lblMountTo.Name = "lblMountTo";
            resources.ApplyResources(this.btnBrowseSource, "btnBrowseSource");
            this.btnBrowseSource.Name = "btnBrowseSource";
            this.btnBrowseSource.UseVisualStyleBackColor = true;
            this.btnBrowseSource.Click += this.btnBrowseSource_Click;
            resources.ApplyResources(this.txtSource, "txtSource");
            this.txtSource.Name = "txtSource";
            resources.ApplyResources(this.lblSource, "lblSource");
            this.lblSource.Name = "lblSource";
            resources.ApplyResources(this.ntfMirrorFs, "ntfMirrorFs");
            this.ntfMirrorFs.ContextMenuStrip = this.cntMirrorFs;
            this.ntfMirrorFs.DoubleClick += this.ntfMirrorFs_DoubleClick;
            resources.ApplyResources(this.cntMirrorFs, "cntMirrorFs");
            this.cntMirrorFs.Items.AddRange(new ToolStripItem[]
            {
                this.showWindowToolStripMenuItem,
                this.exitToolStripMenuItem
            });
            this.cntMirrorFs.Name = "cntMirrorFs";
            resources.ApplyResources(this.showWindowToolStripMenuItem, "showWindowToolStripMenuItem");
            this.showWindowToolStripMenuItem.Name = "showWindowToolStripMenuItem";
            this.showWindowToolStripMenuItem.Click += this.showWindowToolStripMenuItem_Click;
            resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Click += this.exitToolStripMenuItem_Click;
            resources.ApplyResources(this.mnuStrip, "mnuStrip");
            this.mnuStrip.Items.AddRange(new ToolStripItem[]
            {
                this.fileToolStripMenuItem,
                this.helpToolStripMenuItem
            });
            this.mnuStrip.Name = "mnuStrip";
            resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
            this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                this.registerInAutostartToolStripMenuItem,
                this.deleteFromAutostartToolStripMenuItem
            });
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            resources.ApplyResources(this.registerInAutostartToolStripMenuItem, "registerInAutostartToolStripMenuItem");
            this.registerInAutostartToolStripMenuItem.Name = "registerInAutostartToolStripMenuItem";
            this.registerInAutostartToolStripMenuItem.Click += this.registerInAutostartToolStripMenuItem_Click;
            resources.ApplyResources(this.deleteFromAutostartToolStripMenuItem, "deleteFromAutostartToolStripMenuItem");
            this.deleteFromAutostartToolStripMenuItem.Name = "deleteFromAutostartToolStripMenuItem";
            this.deleteFromAutostartToolStripMenuItem.Click += this.deleteFromAutostartToolStripMenuItem_Click;
            resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
            this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
            {
                this.aboutToolStripMenuItem
            });
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            resources.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Click += this.aboutToolStripMenuItem_Click;
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.splitContainer1);
            base.Controls.Add(this.mnuStrip);
            this.MainMenuStrip = this.mnuStrip;
            base.Name = "frmMain";
            this.FormClosing += this.frmMain_FormClosing;
            base.Load += this.frmMain_Load;
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.grpBuffering.ResumeLayout(false);
            this.grpBuffering.PerformLayout();
            this.numBuffer.EndInit();
            this.grpMountAsVirtual.ResumeLayout(false);
            this.grpMountAsVirtual.PerformLayout();
            this.cntMirrorFs.ResumeLayout(false);
            this.mnuStrip.ResumeLayout(false);
            this.mnuStrip.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        private List<Drive> lstDrives = new List<Drive>();

        public frmMain()
        {
            this.InitializeComponent();
        }

        public frmMain(bool hide)
        {
            this.InitializeComponent();
            this.hide = hide;
            base.Visible = !hide;
            this.RefreshLocalDrives();
            this.loadDrives();
        }

        protected override void OnShown(EventArgs e)
        {
            if (this.hide)
            {
                base.Hide();
            }
            else
            {
                base.OnShown(e);
            }
        }

        private void RefreshLocalDrives()
        {
            string letters = "defghijklmnopqrstuvwxyz";
            DriveInfo[] drives = DriveInfo.GetDrives();
            this.cmbMountTo.Items.Clear();
            for (int i = 0; i < letters.Length; i++)
            {
                bool taken = false;
                foreach (DriveInfo driveInfo in drives)
                {
                    if (driveInfo.Name.ToLower().StartsWith(Convert.ToString(letters[i])))
                    {
                        taken = true;
                        break;
                    }
                }
                if (this.hasDrive(letters[i]))
                {
                    taken = false;
                }
                if (!taken)
                {
                    this.cmbMountTo.Items.Add(letters[i] + ":\\");
                }
            }
            if (this.cmbMountTo.Items.Count > 0 && this.cmbMountTo.SelectedIndex == -1)
            {
                this.cmbMountTo.SelectedIndex = 0;
            }
        }

        private bool hasDrive(char c)
        {
            foreach (Drive item in this.lstDrives)
            {
                if (char.ToLower(item.DriveLetter) == char.ToLower(c))
                {
                    return true;
                }
            }
            return false;
        }

        private Drive createDrive()
        {
            if (!Directory.Exists(this.txtSource.Text))
            {
                this.wbbrowser.Navigate(this.txtSource.Text);
                Thread.Sleep(4000);
                MessageBox.Show(Program.strings.lblPathNotExists.Text.Replace("$PATH$", this.txtSource.Text));
                return null;
            }
            Drive drive = new Drive();
            drive.DriveLetter = Convert.ToString(this.cmbMountTo.SelectedItem)[0];
            drive.Source = this.txtSource.Text;
            if (this.rdNetworkShare.Checked)
            {
                drive.Type = Drive.Types.NETWORKSHARE;
            }
            if (this.rdRemovableDevice.Checked)
            {
                drive.Type = Drive.Types.REMOVABLE;
            }
            drive.ReadOnly = this.chkReadOnly.Checked;
            drive.FakeCompression = this.chkFakeCompressed.Checked;
            drive.FakeEncryption = this.chkFakeEncryption.Checked;
            drive.NoIndexing = this.chkNoIndexing.Checked;
            drive.FixedFileAttributes = this.chkFixedAttributes.Checked;
            drive.FixedFileTimes = this.chkFixedFileTimes.Checked;
            drive.BufferSize = (int)this.numBuffer.Value;
            return drive;
        }

        private void LoadDrive(Drive drive)
        {
            this.txtSource.Text = drive.Source;
            this.cmbMountTo.Text = drive.DriveLetter + ":\\";
            switch (drive.Type)
            {
                case Drive.Types.HARDDISK:
                    this.rdHD.Checked = true;
                    break;
                case Drive.Types.NETWORKSHARE:
                    this.rdNetworkShare.Checked = true;
                    break;
                case Drive.Types.REMOVABLE:
                    this.rdRemovableDevice.Checked = true;
                    break;
            }
            this.chkReadOnly.Checked = drive.ReadOnly;
            this.chkFakeCompressed.Checked = drive.FakeCompression;
            this.chkFakeEncryption.Checked = drive.FakeEncryption;
            this.chkNoIndexing.Checked = drive.NoIndexing;
            this.chkFixedAttributes.Checked = drive.FixedFileAttributes;
            this.chkFixedFileTimes.Checked = drive.FixedFileTimes;
            this.numBuffer.Value = drive.BufferSize;
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason != CloseReason.UserClosing)
            {
                return;
            }
            e.Cancel = true;
            base.Hide();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ntfMirrorFs.Visible = false;
            this.saveDrives();
            this.closing = true;
            for (int i = this.lstDrives.Count - 1; i >= 0; i--)
            {
                this.Unmount(this.lstDrives[i]);
            }
            Environment.Exit(0);
        }

        private void btnMap_Click(object sender, EventArgs e)
        {
            Drive drive = this.createDrive();
            if (drive == null)
            {
                return;
            }
            Drive mapped = this.getDrive(drive.DriveLetter);
            if (mapped != null)
            {
                this.Unmount(mapped);
            }
            this.lstDrives.Add(drive);
            drive.Thread = new Thread(this.startDrive);
            drive.Thread.Start(drive);
            ListViewItem listViewItem = new ListViewItem();
            listViewItem.Text = drive.DriveLetter + ":\\";
            listViewItem.SubItems.Add(drive.Source);
            listViewItem.Tag = drive;
            this.lvwMapped.Items.Add(listViewItem);
            if (!this.closing)
            {
                this.saveDrives();
            }
            this.RefreshLocalDrives();
        }

        private void Unmount(Drive drive)
        {
            this.lstDrives.Remove(drive);
            drive.Dokan.Unmount();
            drive.Thread.Join(800);
            drive.Thread.Abort();
            for (int i = this.lvwMapped.Items.Count - 1; i >= 0; i--)
            {
                if (this.lvwMapped.Items[i].Tag == drive)
                {
                    this.lvwMapped.Items.RemoveAt(i);
                }
            }
            if (!this.closing)
            {
                this.saveDrives();
            }
        }

        private Drive getDrive(char drive)
        {
            foreach (Drive item in this.lstDrives)
            {
                if (item.DriveLetter == drive)
                {
                    return item;
                }
            }
            return null;
        }

        private void startDrive(object obj)
        {
            Drive drive = (Drive)obj;
            Dokan dokan = new Dokan();
            drive.Dokan = dokan;
            dokan.Init(drive);
        }

        private void btnBrowseSource_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.ShowNewFolderButton = true;
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                this.txtSource.Text = folderBrowserDialog.SelectedPath;
            }
        }

        private void btnUnmap_Click(object sender, EventArgs e)
        {
            if (this.lvwMapped.SelectedItems.Count > 0)
            {
                Drive drive = (Drive)this.lvwMapped.SelectedItems[0].Tag;
                this.Unmount(drive);
            }
        }

        private void lvwMapped_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (this.lvwMapped.SelectedItems.Count > 0)
            {
                Drive drive = (Drive)this.lvwMapped.SelectedItems[0].Tag;
                this.LoadDrive(drive);
            }
        }

        private void showWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.hide = false;
            base.Show();
        }

        private void ntfMirrorFs_DoubleClick(object sender, EventArgs e)
        {
            this.hide = false;
            base.Show();
        }

        private void saveDrives()
        {
            try
            {
                using (Stream stream = File.Open(Program.AppPath + "drives.xml", FileMode.Create))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<Drive>));
                    xmlSerializer.Serialize(stream, this.lstDrives);
                }
            }
            catch (IOException)
            {
            }
        }

        private void loadDrives()
        {
            try
            {
                string fileName = Program.AppPath + "drives.xml";
                if (!File.Exists(fileName))
                {
                    return;
                }
                using (Stream stream = File.Open(fileName, FileMode.Open))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<Drive>));
                    List<Drive> list = (List<Drive>)xmlSerializer.Deserialize(stream);
                    this.closing = true;
                    foreach (Drive item in list)
                    {
                        LoadDrive(item);
                        btnMap_Click(null, null);
                    }
                    this.closing = false;
                }
            }
            catch (Exception)
            {
            }
        }

        private void registerInAutostartToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
            registryKey.SetValue("MirrorFs", Application.ExecutablePath + " --hide");
        }

        private void deleteFromAutostartToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RegistryKey registryKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
            registryKey.DeleteValue("MirrorFs", false);
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new frmAbout().ShowDialog();
        }

        private void btnOpenedFiles_Click(object sender, EventArgs e)
        {
            if (this.lvwMapped.SelectedItems.Count > 0)
            {
                Drive drive = (Drive)this.lvwMapped.SelectedItems[0].Tag;
                new frmOpenedFiles(drive).Show();
            }
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
        }
    }
}
