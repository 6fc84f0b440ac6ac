/*
 * Tests the main window by reaching its private controls through reflection and clicking them, and
 * supplies the fixture the Dokan tests build on. Each test gets a new temporary source folder, a
 * new frmMain and no saved drives list. Map mounts the folder at m:\ and waits for the drive's
 * Dokan object, and Dispose unmaps every row before removing the folder and the saved list. Modal
 * dialogs are answered from a timer on the UI thread, because opening them blocks until they
 * close. Tests run one at a time because they share the drives file and the m:\ mount point.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DokanNet;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MirrorFs.Tests
{
    /// <summary>
    /// Base for both test classes; xUnit builds a new instance per test, so each test runs in its
    /// own source folder.
    /// </summary>
    public abstract class MirrorFsFixture : IDisposable
    {
        /// <summary>
        /// A fresh GUID in the name keeps folders from different tests apart.
        /// </summary>
        protected string source = Path.Combine(Path.GetTempPath(), "MirrorFsTests" + Guid.NewGuid().ToString("N"));

        protected frmMain form;

        /// <summary>
        /// Set by Map; it is the drive's own operations object, called directly as the driver
        /// would.
        /// </summary>
        protected Dokan dokan;

        protected MirrorFsFixture()
        {
            Directory.CreateDirectory(this.source);
            // The saved list is removed before frmMain is created, because the window maps every
            // saved drive again when it is built.
            File.Delete(Program.AppPath + "drives.xml");
            Program.strings = new frmStrings();
            this.form = new frmMain(false);
        }

        public void Dispose()
        {
            // Unmaps before the folder is deleted, so no mount still points at it.
            this.UnmapAll(this.form);
            this.form.Dispose();
            Directory.Delete(this.source, true);
            File.Delete(Program.AppPath + "drives.xml");
        }

        protected T Get<T>(string name, frmMain form = null)
        {
            // Reads a private instance field of frmMain; a wrong name makes GetField return null,
            // and GetValue then throws.
            return (T)typeof(frmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form ?? this.form);
        }

        protected void UnmapAll(frmMain form)
        {
            ListView list = this.Get<ListView>("lvwMapped", form);
            // Each pass selects the first row and clicks Unmap, so the loop ends only if Unmap
            // removes that row.
            while (list.Items.Count > 0)
            {
                list.Items[0].Selected = true;
                this.Get<Button>("btnUnmap", form).PerformClick();
            }
        }

        /// <summary>
        /// Each option is the name of a control with a Checked property, so check boxes and radio
        /// buttons both work.
        /// </summary>
        protected Drive Map(params string[] options)
        {
            this.Get<TextBox>("txtSource").Text = this.source;
            this.Get<ComboBox>("cmbMountTo").SelectedItem = "m:\\";
            foreach (string option in options)
            {
                object control = this.Get<object>(option);
                control.GetType().GetProperty("Checked").SetValue(control, true);
            }
            this.Get<Button>("btnMap").PerformClick();
            ListView list = this.Get<ListView>("lvwMapped");
            // The newest row holds the drive just mapped.
            Drive drive = (Drive)list.Items[list.Items.Count - 1].Tag;
            // Init sets Dokan on the drive's own thread, so the test polls every 10 ms until it
            // appears, then waits 300 ms more.
            while (drive.Dokan == null)
            {
                Thread.Sleep(10);
            }
            Thread.Sleep(300);
            this.dokan = drive.Dokan;
            return drive;
        }

        // Opens a dialog with open and, once it shows, hands it to answer, which must close it.
        protected void WhileModal(Action open, Action<Form> answer)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                foreach (Form modal in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                {
                    // Stopped before answering, so each dialog is answered only once.
                    timer.Stop();
                    answer(modal);
                }
            };
            timer.Start();
            // Returns only after answer has closed the dialog.
            open();
            timer.Dispose();
        }

        protected IDokanFileInfo Open(string fileName, FileMode mode, NtStatus expected, bool directory = false)
        {
            MockDokanFileInfo info = new MockDokanFileInfo();
            info.IsDirectory = directory;
            // Asks for read and write access with shared read/write, asserts the expected status
            // and returns the info even when the open failed.
            Assert.Equal(expected, this.dokan.CreateFile(fileName, DokanNet.FileAccess.GenericRead | DokanNet.FileAccess.GenericWrite, FileShare.ReadWrite, mode, FileOptions.None, FileAttributes.Normal, info));
            return info;
        }

        protected void Close(string fileName, IDokanFileInfo info)
        {
            // Same order as the driver: Cleanup, which closes the stream and does pending deletes,
            // then CloseFile.
            this.dokan.Cleanup(fileName, info);
            this.dokan.CloseFile(fileName, info);
        }
    }

    public class FrmMainTests : MirrorFsFixture
    {
        /// <summary>
        /// Runs Program.Main on the test thread; Application.Run blocks until, after 500 ms, the
        /// timer records whether the new main window (not the fixture's) is visible and ends the
        /// message loop.
        /// </summary>
        private bool Start(params string[] args)
        {
            bool visible = true;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 500;
            timer.Tick += delegate
            {
                timer.Stop();
                visible = Application.OpenForms.OfType<frmMain>().Single(f => f != this.form).Visible;
                Application.ExitThread();
            };
            timer.Start();
            Program.Main(args);
            return visible;
        }

        [Fact]
        public void StartShowsTheWindowOrWithHideOnlyTheTray()
        {
            Assert.True(this.Start());
            Assert.False(this.Start("--hide"));
            // The mount-to list is filled when the window is built.
            Assert.Equal(23, this.Get<ComboBox>("cmbMountTo").Items.Count);
            using (Process process = Process.Start("mono", "\"" + typeof(frmMain).Assembly.Location + "\" --hide"))
            {
                // WaitForExit returning false after 4 s means the hidden instance is still
                // running; it is then killed.
                Assert.False(process.WaitForExit(4000));
                process.Kill();
            }
        }

        [Fact]
        public void AboutShowsNameAndVersionAndOkClosesIt()
        {
            string text = null;
            this.WhileModal(this.Get<ToolStripMenuItem>("aboutToolStripMenuItem").PerformClick, delegate (Form about)
            {
                text = about.Controls.OfType<Label>().Single().Text;
                ((Button)about.AcceptButton).PerformClick();
            });
            Assert.Equal("MirrorFs 1.0.0.0", text);
        }

        [Fact]
        public void AutostartIsRegisteredAndDeleted()
        {
            string path = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
            this.Get<ToolStripMenuItem>("registerInAutostartToolStripMenuItem").PerformClick();
            // The current user's Run key gets the executable path followed by --hide, so an
            // autostart begins hidden.
            Assert.Equal(Application.ExecutablePath + " --hide", Registry.CurrentUser.OpenSubKey(path).GetValue("MirrorFs"));
            this.Get<ToolStripMenuItem>("deleteFromAutostartToolStripMenuItem").PerformClick();
            Assert.Null(Registry.CurrentUser.OpenSubKey(path).GetValue("MirrorFs"));
        }

        [Fact]
        public void BrowseFillsTheSource()
        {
            this.WhileModal(this.Get<Button>("btnBrowseSource").PerformClick, delegate (Form dialog)
            {
                TreeView folders = dialog.Controls.OfType<TreeView>().Single();
                // Selects the first node of the folder dialog and accepts it, expecting the
                // Desktop path.
                folders.SelectedNode = folders.Nodes[0];
                ((Button)dialog.AcceptButton).PerformClick();
            });
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), this.Get<TextBox>("txtSource").Text);
        }

        [Fact]
        public void ClosingHidesTheWindowAndShowWindowBringsItBack()
        {
            // Closing by the user only hides the window.
            this.form.Close();
            Assert.False(this.form.Visible);
            this.Get<ToolStripMenuItem>("showWindowToolStripMenuItem").PerformClick();
            Assert.True(this.form.Visible);
            FormClosingEventArgs shutdown = new FormClosingEventArgs(CloseReason.WindowsShutDown, false);
            // The private closing handler is called with a shutdown reason, which must not cancel
            // the close.
            typeof(frmMain).GetMethod("frmMain_FormClosing", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this.form, new object[] { this.form, shutdown });
            Assert.False(shutdown.Cancel);
        }

        [Fact]
        public void MapListsTheDriveSavesTheListAndStaysMounted()
        {
            Drive drive = this.Map();
            ListViewItem item = this.Get<ListView>("lvwMapped").Items.Cast<ListViewItem>().Single();
            Assert.Equal("m:\\", item.Text);
            Assert.Equal(this.source, item.SubItems[1].Text);
            // Mapping saves the drives list at once.
            Assert.Contains(this.source, File.ReadAllText(Program.AppPath + "drives.xml"));
            Assert.True(drive.Thread.IsAlive);
        }

        [Fact]
        public void MissingSourceShowsItsPathAndMapsNothing()
        {
            string message = null;
            this.Get<TextBox>("txtSource").Text = this.source + "missing";
            this.WhileModal(this.Get<Button>("btnMap").PerformClick, delegate (Form box)
            {
                // The text comes from a private field of the message box form.
                message = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                box.Close();
            });
            Assert.Equal("The path " + this.source + "missing does not exist.", message);
            Assert.Empty(this.Get<ListView>("lvwMapped").Items);
        }

        [Fact]
        public void SelectingAMappingShowsItsSettings()
        {
            // After mapping, the controls are changed by hand, then selecting the row must bring
            // back the drive's own settings.
            this.Map("chkReadOnly", "chkFixedFileTimes", "rdNetworkShare");
            this.Get<CheckBox>("chkReadOnly").Checked = false;
            this.Get<RadioButton>("rdHD").Checked = true;
            this.Get<ListView>("lvwMapped").Items[0].Selected = true;
            Assert.True(this.Get<CheckBox>("chkReadOnly").Checked);
            Assert.True(this.Get<CheckBox>("chkFixedFileTimes").Checked);
            Assert.False(this.Get<CheckBox>("chkFakeCompressed").Checked);
            Assert.True(this.Get<RadioButton>("rdNetworkShare").Checked);
            Assert.Equal(this.source, this.Get<TextBox>("txtSource").Text);
        }

        [Fact]
        public void UnmapEndsTheMountRemovesTheRowAndSavesTheList()
        {
            Drive drive = this.Map();
            this.Get<ListView>("lvwMapped").Items[0].Selected = true;
            this.Get<Button>("btnUnmap").PerformClick();
            // The drive's thread ends within 2 s once the mount is removed.
            Assert.True(drive.Thread.Join(2000));
            Assert.Empty(this.Get<ListView>("lvwMapped").Items);
            Assert.DoesNotContain(this.source, File.ReadAllText(Program.AppPath + "drives.xml"));
        }

        [Fact]
        public void StartMapsTheSavedDrivesAgain()
        {
            this.Map("chkNoIndexing");
            // A second window reads the drives file the first one saved and mounts the same drive
            // again.
            frmMain restarted = new frmMain(false);
            ListViewItem item = this.Get<ListView>("lvwMapped", restarted).Items.Cast<ListViewItem>().Single();
            Assert.Equal("m:\\", item.Text);
            Assert.True(((Drive)item.Tag).NoIndexing);
            Assert.True(((Drive)item.Tag).Thread.IsAlive);
            // Unmaps the restarted window's rows; the fixture's Dispose handles the first
            // window's.
            this.UnmapAll(restarted);
            restarted.Dispose();
        }

        [Fact]
        public void OpenedFilesListsWhatIsOpenThroughTheSelectedDrive()
        {
            this.Map();
            IDokanFileInfo first = this.Open("\\a.txt", FileMode.CreateNew, DokanResult.Success);
            IDokanFileInfo second = this.Open("\\b.txt", FileMode.CreateNew, DokanResult.Success);
            Button button = this.Get<Button>("btnOpenedFiles");
            this.Get<ListView>("lvwMapped").Items[0].Selected = true;
            button.PerformClick();
            frmOpenedFiles window = Application.OpenForms.OfType<frmOpenedFiles>().Single();
            // Lists both names, in the order they were opened.
            Assert.Equal(new object[] { "\\a.txt", "\\b.txt" }, window.Controls.OfType<ListBox>().Single().Items.Cast<object>());
            window.Close();
            this.Close("\\a.txt", first);
            this.Close("\\b.txt", second);
            // After both closes the list is empty.
            button.PerformClick();
            window = Application.OpenForms.OfType<frmOpenedFiles>().Single();
            Assert.Empty(window.Controls.OfType<ListBox>().Single().Items);
            window.Close();
            this.Get<ListView>("lvwMapped").Items[0].Selected = false;
            // With no row selected, the button opens no window.
            button.PerformClick();
            Assert.Empty(Application.OpenForms.OfType<frmOpenedFiles>());
        }
    }
}
