/*
 * Calls the Dokan operations of a drive mapped through the main window and checks both the
 * statuses they return and their real effect on the temporary source folder. Each test maps its
 * own drive, checking the option boxes it needs, and then goes through the fixture's Open and
 * Close helpers, which follow the driver's CreateFile, Cleanup, CloseFile order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DokanNet;
using Xunit;

namespace MirrorFs.Tests
{
    // The mapped drive's own Dokan object, its operations called as the driver would.
    public class DokanTests : MirrorFsFixture
    {
        /// <summary>
        /// Fixed time used to see whether SetFileTime reached the source file.
        /// </summary>
        private static readonly DateTime Time = new DateTime(2001, 2, 3, 4, 5, 6);

        /// <summary>
        /// The flags only the fake options add, used as a mask on the reported attributes.
        /// </summary>
        private static readonly FileAttributes Fake = FileAttributes.Compressed | FileAttributes.Encrypted | FileAttributes.NotContentIndexed;

        /// <summary>
        /// Names such as "dir/a.txt" use '/' and are combined with the source folder.
        /// </summary>
        private string Source(string name)
        {
            return Path.Combine(this.source, name);
        }

        [Fact]
        public void MirrorServesTheSourceFolder()
        {
            this.Map();
            // Creates the directory in the source folder and closes it at once.
            this.Close("\\dir", this.Open("\\dir", FileMode.CreateNew, DokanResult.Success, true));
            IDokanFileInfo info = this.Open("\\dir\\a.txt", FileMode.CreateNew, DokanResult.Success);
            int count;
            Assert.Equal(DokanResult.Success, this.dokan.WriteFile("\\dir\\a.txt", Encoding.ASCII.GetBytes("hello"), out count, 0, info));
            byte[] buffer = new byte[5];
            // Reads through the same stored stream; ReadFile moves it back to offset 0, so the
            // written bytes come back.
            this.dokan.ReadFile("\\dir\\a.txt", buffer, out count, 0, info);
            Assert.Equal("hello", Encoding.ASCII.GetString(buffer));
            // Closing disposes the stream, so the direct read below sees the content.
            this.Close("\\dir\\a.txt", info);
            Assert.Equal("hello", File.ReadAllText(this.Source("dir/a.txt")));
            IList<FileInformation> files;
            this.dokan.FindFiles("\\dir", out files, new MockDokanFileInfo());
            Assert.Equal("a.txt", files.Single().FileName);
            Assert.Equal(5, files.Single().Length);
            // With no fake options, none of the fake flags are reported.
            Assert.Equal((FileAttributes)0, files.Single().Attributes & Fake);
            this.dokan.SetFileTime("\\dir\\a.txt", null, null, DokanTests.Time, info);
            this.dokan.SetFileAttributes("\\dir\\a.txt", FileAttributes.ReadOnly, info);
            Assert.Equal(DokanTests.Time, File.GetLastWriteTime(this.Source("dir/a.txt")));
            Assert.True(File.GetAttributes(this.Source("dir/a.txt")).HasFlag(FileAttributes.ReadOnly));
            info = this.Open("\\dir\\a.txt", FileMode.Open, DokanResult.Success);
            // The move also renames the opened-files entry, so the close below uses the new name.
            Assert.Equal(DokanResult.Success, this.dokan.MoveFile("\\dir\\a.txt", "\\b.txt", false, info));
            this.Close("\\b.txt", info);
            Assert.Equal("hello", File.ReadAllText(this.Source("b.txt")));
            info = this.Open("\\b.txt", FileMode.Open, DokanResult.Success);
            // DeleteFile only approves; the file is removed when Close runs Cleanup with
            // DeletePending set.
            Assert.Equal(DokanResult.Success, this.dokan.DeleteFile("\\b.txt", info));
            ((MockDokanFileInfo)info).DeletePending = true;
            this.Close("\\b.txt", info);
            info = this.Open("\\dir", FileMode.Open, DokanResult.Success, true);
            // The directory is empty now, so the delete is approved and carried out in Cleanup.
            Assert.Equal(DokanResult.Success, this.dokan.DeleteDirectory("\\dir", info));
            ((MockDokanFileInfo)info).DeletePending = true;
            this.Close("\\dir", info);
            // Both deletes took place in Cleanup, leaving the source folder empty.
            Assert.Empty(Directory.GetFileSystemEntries(this.source));
            long free, total, totalFree;
            this.dokan.GetDiskFreeSpace(out free, out total, out totalFree, info);
            Assert.True(total > 0);
        }

        [Fact]
        public void ReadOnlyRefusesEveryChange()
        {
            // Maps with chkReadOnly checked, making the drive read-only.
            this.Map("chkReadOnly");
            File.WriteAllText(this.Source("a.txt"), "kept");
            MockDokanFileInfo info = new MockDokanFileInfo();
            int count;
            // A plain read open makes no change, so it is allowed even here.
            Assert.Equal(DokanResult.Success, this.dokan.CreateFile("\\a.txt", DokanNet.FileAccess.GenericRead, FileShare.Read, FileMode.Open, FileOptions.None, FileAttributes.Normal, info));
            this.Close("\\a.txt", info);
            // The Open helper always asks for GenericWrite, which counts as a change, so every
            // open through it is refused.
            this.Open("\\a.txt", FileMode.Open, DokanResult.AccessDenied);
            this.Open("\\new.txt", FileMode.CreateNew, DokanResult.AccessDenied);
            this.Open("\\dir", FileMode.CreateNew, DokanResult.AccessDenied, true);
            // info has no stream after the close above; each changing call stops at its read-only
            // check before touching the context.
            Assert.Equal(DokanResult.AccessDenied, this.dokan.WriteFile("\\a.txt", new byte[1], out count, 0, info));
            Assert.Equal(DokanResult.AccessDenied, this.dokan.SetEndOfFile("\\a.txt", 0, info));
            Assert.Equal(DokanResult.AccessDenied, this.dokan.SetAllocationSize("\\a.txt", 0, info));
            Assert.Equal(DokanResult.AccessDenied, this.dokan.SetFileAttributes("\\a.txt", FileAttributes.ReadOnly, info));
            Assert.Equal(DokanResult.AccessDenied, this.dokan.SetFileTime("\\a.txt", DokanTests.Time, DokanTests.Time, DokanTests.Time, info));
            Assert.Equal(DokanResult.AccessDenied, this.dokan.MoveFile("\\a.txt", "\\b.txt", true, info));
            Assert.Equal(DokanResult.AccessDenied, this.dokan.DeleteFile("\\a.txt", info));
            Assert.Equal(DokanResult.AccessDenied, this.dokan.DeleteDirectory("\\", info));
            // Nothing was created, moved or deleted in the source folder.
            Assert.Equal(new[] { this.Source("a.txt") }, Directory.GetFileSystemEntries(this.source));
            Assert.Equal("kept", File.ReadAllText(this.Source("a.txt")));
        }

        [Fact]
        public void FakeOptionsAddTheirAttributes()
        {
            this.Map("chkFakeCompressed", "chkFakeEncryption", "chkNoIndexing");
            File.WriteAllText(this.Source("a.txt"), "");
            FileInformation information;
            IList<FileInformation> files;
            this.dokan.GetFileInformation("\\a.txt", out information, new MockDokanFileInfo());
            this.dokan.FindFiles("\\", out files, new MockDokanFileInfo());
            // Both the single-entry query and the listing carry all three fake flags.
            Assert.Equal(DokanTests.Fake, information.Attributes & DokanTests.Fake);
            Assert.Equal(DokanTests.Fake, files.Single().Attributes & DokanTests.Fake);
        }

        [Fact]
        public void FixedAttributesAndTimesLeaveTheSourceAsItIs()
        {
            this.Map("chkFixedAttributes", "chkFixedFileTimes");
            File.WriteAllText(this.Source("a.txt"), "");
            DateTime written = File.GetLastWriteTime(this.Source("a.txt"));
            // Both setters report success even though they change nothing.
            Assert.Equal(DokanResult.Success, this.dokan.SetFileAttributes("\\a.txt", FileAttributes.ReadOnly, new MockDokanFileInfo()));
            Assert.Equal(DokanResult.Success, this.dokan.SetFileTime("\\a.txt", null, null, DokanTests.Time, new MockDokanFileInfo()));
            Assert.False(File.GetAttributes(this.Source("a.txt")).HasFlag(FileAttributes.ReadOnly));
            Assert.Equal(written, File.GetLastWriteTime(this.Source("a.txt")));
        }

        [Fact]
        public void CreateFileAnswersAsTheDriverExpects()
        {
            this.Map();
            File.WriteAllText(this.Source("a.txt"), "old");
            Directory.CreateDirectory(this.Source("dir"));
            // CreateNew on an existing file.
            this.Open("\\a.txt", FileMode.CreateNew, DokanResult.FileExists);
            this.Open("\\missing.txt", FileMode.Open, DokanResult.FileNotFound);
            // A directory asked for where a file exists.
            this.Open("\\a.txt", FileMode.Open, DokanResult.NotADirectory, true);
            this.Open("\\missing", FileMode.Open, DokanResult.PathNotFound, true);
            // OpenOrCreate on an existing file answers AlreadyExists and keeps its content.
            this.Close("\\a.txt", this.Open("\\a.txt", FileMode.OpenOrCreate, DokanResult.AlreadyExists));
            // An existing directory opens without being asked for as one, and the info comes back
            // marked as a directory.
            Assert.True(this.Open("\\dir", FileMode.Open, DokanResult.Success).IsDirectory);
            // Create also answers AlreadyExists, but it empties the file, as the check below
            // shows.
            this.Close("\\a.txt", this.Open("\\a.txt", FileMode.Create, DokanResult.AlreadyExists));
            Assert.Equal("", File.ReadAllText(this.Source("a.txt")));
        }

        [Fact]
        public void MoveAndDeleteKeepWhatTheyMustNotLose()
        {
            this.Map();
            File.WriteAllText(this.Source("a.txt"), "a");
            File.WriteAllText(this.Source("b.txt"), "b");
            Directory.CreateDirectory(this.Source("dir/sub"));
            // dir holds sub, so it is not empty.
            Assert.Equal(DokanResult.DirectoryNotEmpty, this.dokan.DeleteDirectory("\\dir", new MockDokanFileInfo()));
            // DeleteFile refuses a directory path.
            Assert.Equal(DokanResult.AccessDenied, this.dokan.DeleteFile("\\dir", new MockDokanFileInfo()));
            // Without replace the existing target wins, and b.txt keeps its content.
            Assert.Equal(DokanResult.FileExists, this.dokan.MoveFile("\\a.txt", "\\b.txt", false, new MockDokanFileInfo()));
            Assert.Equal("b", File.ReadAllText(this.Source("b.txt")));
            // With replace the target is deleted first and a.txt takes its place.
            Assert.Equal(DokanResult.Success, this.dokan.MoveFile("\\a.txt", "\\b.txt", true, new MockDokanFileInfo()));
            Assert.Equal("a", File.ReadAllText(this.Source("b.txt")));
            Assert.False(File.Exists(this.Source("a.txt")));
        }
    }
}
