/*
 * Mirrors a source folder as a Dokan drive. GetPath maps each driver path, such as "\dir\a.txt",
 * onto the same relative path under the drive's source folder, and ordinary file and directory
 * calls serve it. CreateFile picks the status and may store a FileStream in info.Context.
 * ReadFile, WriteFile and the length and lock calls then use that stream, Cleanup disposes it and
 * carries out any pending delete, and CloseFile drops the name from the opened-files list. The
 * drive's ReadOnly flag makes the changing calls answer AccessDenied, and its fake and fixed flags
 * alter what is reported or written. Init blocks its thread until the mount ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using DokanNet;
using DokanNet.Logging;
using DokanNet.Native;

namespace MirrorFs
{
    public class Dokan : IDokanOperations
    {
        /// <summary>
        /// Any of these flags means the caller wants the file's content, so CreateFile opens a
        /// stream for it; a request without them and without changes opens none.
        /// </summary>
        private const DokanNet.FileAccess DataAccess = DokanNet.FileAccess.ReadData | DokanNet.FileAccess.WriteData | DokanNet.FileAccess.AppendData | DokanNet.FileAccess.Execute | DokanNet.FileAccess.GenericRead | DokanNet.FileAccess.GenericWrite | DokanNet.FileAccess.GenericExecute;

        /// <summary>
        /// Any of these flags counts as a change: the stream is then opened ReadWrite, and a
        /// read-only drive refuses the open.
        /// </summary>
        private const DokanNet.FileAccess WriteAccess = DokanNet.FileAccess.WriteData | DokanNet.FileAccess.AppendData | DokanNet.FileAccess.GenericWrite;

        /// <summary>
        /// Settings of the mounted drive, set by Init and read by every operation.
        /// </summary>
        private Drive drive;

        /// <summary>
        /// Created in Init; Unmount relies on it already being set.
        /// </summary>
        private DokanNet.Dokan dokan;

        /// <summary>
        /// Holds one entry per successful file open, duplicates included, so two opens of one name
        /// need two CloseFile calls to clear it; every access locks the list itself.
        /// </summary>
        private List<string> openedFiles = new List<string>();

        public string[] OpenedFiles
        {
            get
            {
                lock (this.openedFiles)
                {
                    // Copies under the lock, so the caller gets a snapshot that later opens and
                    // closes do not change.
                    return this.openedFiles.ToArray();
                }
            }
        }

        /// <summary>
        /// Mounts the drive, then waits with the largest timeout until the file system is closed,
        /// for example by Unmount; only after that are the instance and the library object
        /// disposed.
        /// </summary>
        public void Init(Drive drive)
        {
            this.drive = drive;
            this.dokan = new DokanNet.Dokan(new NullLogger());
            using (DokanInstance instance = new DokanInstanceBuilder(this.dokan).ConfigureOptions(this.ConfigureOptions).Build(this))
            {
                instance.WaitForFileSystemClosed(uint.MaxValue);
            }
            this.dokan.Dispose();
        }

        public void Unmount()
        {
            // Removing the mount point ends the wait inside Init on the mounting thread.
            this.dokan.RemoveMountPoint(this.drive.DriveLetter + ":\\");
        }

        /// <summary>
        /// Sets exactly one drive kind: NetworkDrive or RemovableDrive replace FixedDrive by
        /// assignment, and only WriteProtection is OR-ed on, so a read-only removable drive gets
        /// RemovableDrive | WriteProtection.
        /// </summary>
        private void ConfigureOptions(DOKAN_OPTIONS options)
        {
            options.MountPoint = this.drive.DriveLetter + ":\\";
            options.Options = DokanOptions.FixedDrive;
            if (this.drive.Type == Drive.Types.NETWORKSHARE)
            {
                options.Options = DokanOptions.NetworkDrive;
            }
            if (this.drive.Type == Drive.Types.REMOVABLE)
            {
                options.Options = DokanOptions.RemovableDrive;
            }
            if (this.drive.ReadOnly)
            {
                options.Options |= DokanOptions.WriteProtection;
            }
        }

        /// <summary>
        /// "\dir\a.txt" loses its leading backslash, becomes "dir/a.txt" where the separator is
        /// '/', and is combined with Source; the root "\" becomes "" and yields Source itself.
        /// </summary>
        private string GetPath(string fileName)
        {
            return Path.Combine(this.drive.Source, fileName.TrimStart('\\').Replace('\\', Path.DirectorySeparatorChar));
        }

        private FileStream OpenStream(string fileName, IDokanFileInfo info, System.IO.FileAccess access)
        {
            // Uses the stream CreateFile stored when there is one; otherwise it opens a temporary
            // stream on the existing file, which the caller disposes when info.Context is null.
            return info.Context as FileStream ?? new FileStream(this.GetPath(fileName), FileMode.Open, access, FileShare.ReadWrite, this.drive.BufferSize);
        }

        /// <summary>
        /// Clears the context, so later calls on this info open temporary streams.
        /// </summary>
        private void CloseStream(IDokanFileInfo info)
        {
            if (info.Context is FileStream)
            {
                ((FileStream)info.Context).Dispose();
            }
            info.Context = null;
        }

        /// <summary>
        /// Fake flags are only ever added to the real attributes, never removed, and a directory
        /// reports length 0.
        /// </summary>
        private FileInformation Describe(FileSystemInfo item)
        {
            FileAttributes attributes = item.Attributes;
            if (this.drive.FakeCompression)
            {
                attributes |= FileAttributes.Compressed;
            }
            if (this.drive.FakeEncryption)
            {
                attributes |= FileAttributes.Encrypted;
            }
            if (this.drive.NoIndexing)
            {
                attributes |= FileAttributes.NotContentIndexed;
            }
            FileInformation information = new FileInformation();
            information.FileName = item.Name;
            information.Attributes = attributes;
            information.CreationTime = item.CreationTime;
            information.LastAccessTime = item.LastAccessTime;
            information.LastWriteTime = item.LastWriteTime;
            information.Length = item is FileInfo ? ((FileInfo)item).Length : 0;
            return information;
        }

        public NtStatus CreateFile(string fileName, DokanNet.FileAccess access, FileShare share, FileMode mode, FileOptions options, FileAttributes attributes, IDokanFileInfo info)
        {
            string path = this.GetPath(fileName);
            bool exists = File.Exists(path);
            bool directory = Directory.Exists(path);
            // The directory branch runs when the driver asks for a directory or the path already
            // is one; only CreateNew creates a directory, and every other mode needs it to exist.
            if (info.IsDirectory || directory)
            {
                if (mode == FileMode.CreateNew)
                {
                    // This check comes before the read-only check, so a read-only drive still
                    // reports FileExists.
                    if (exists || directory)
                    {
                        return DokanResult.FileExists;
                    }
                    if (this.drive.ReadOnly)
                    {
                        return DokanResult.AccessDenied;
                    }
                    Directory.CreateDirectory(path);
                }
                else if (!directory)
                {
                    // A file where a directory was asked for is NotADirectory; a missing path is
                    // PathNotFound.
                    return exists ? DokanResult.NotADirectory : DokanResult.PathNotFound;
                }
                // Directories never reach the opened-files list.
                info.IsDirectory = true;
                return DokanResult.Success;
            }
            if (!exists && (mode == FileMode.Open || mode == FileMode.Truncate))
            {
                return DokanResult.FileNotFound;
            }
            if (exists && mode == FileMode.CreateNew)
            {
                return DokanResult.FileExists;
            }
            // Open with GenericRead is no change, and neither is OpenOrCreate on an existing file;
            // OpenOrCreate on a missing file, Create, Truncate, CreateNew and any write access are
            // changes.
            bool changes = (access & WriteAccess) != 0 || (mode != FileMode.Open && !(mode == FileMode.OpenOrCreate && exists));
            if (this.drive.ReadOnly && changes)
            {
                return DokanResult.AccessDenied;
            }
            // With no data access and no change, no stream is stored; on a read-only drive only
            // Read streams get this far.
            if ((access & DataAccess) != 0 || changes)
            {
                // The mode is passed through, so Create and Truncate empty an existing file here.
                info.Context = new FileStream(path, mode, changes ? System.IO.FileAccess.ReadWrite : System.IO.FileAccess.Read, share, this.drive.BufferSize);
            }
            // Counted even when no stream was opened.
            lock (this.openedFiles)
            {
                this.openedFiles.Add(fileName);
            }
            // For OpenOrCreate and Create, AlreadyExists tells the driver that the file already
            // existed.
            return exists && (mode == FileMode.OpenOrCreate || mode == FileMode.Create) ? DokanResult.AlreadyExists : DokanResult.Success;
        }

        public void Cleanup(string fileName, IDokanFileInfo info)
        {
            // The stream is closed first, so the file is no longer open through this info when it
            // is deleted; deletes happen only here, once the driver has set DeletePending.
            this.CloseStream(info);
            if (info.DeletePending && info.IsDirectory)
            {
                Directory.Delete(this.GetPath(fileName));
            }
            else if (info.DeletePending)
            {
                File.Delete(this.GetPath(fileName));
            }
        }

        public void CloseFile(string fileName, IDokanFileInfo info)
        {
            // Runs after Cleanup; CloseStream then finds no context and only clears it again.
            // Remove drops one entry for the name.
            this.CloseStream(info);
            lock (this.openedFiles)
            {
                this.openedFiles.Remove(fileName);
            }
        }

        public NtStatus ReadFile(string fileName, byte[] buffer, out int bytesRead, long offset, IDokanFileInfo info)
        {
            FileStream stream = this.OpenStream(fileName, info, System.IO.FileAccess.Read);
            // Position and read happen as a pair under the stream's lock, so concurrent calls
            // sharing the stored stream cannot move each other's position.
            lock (stream)
            {
                stream.Position = offset;
                // Near the end of the file fewer bytes than the buffer holds may be read;
                // bytesRead gives the count.
                bytesRead = stream.Read(buffer, 0, buffer.Length);
            }
            // A null context means OpenStream made a temporary stream, which is closed here.
            if (info.Context == null)
            {
                stream.Dispose();
            }
            return DokanResult.Success;
        }

        public NtStatus WriteFile(string fileName, byte[] buffer, out int bytesWritten, long offset, IDokanFileInfo info)
        {
            bytesWritten = 0;
            // Checked before any stream is opened, so a read-only drive never opens one for
            // writing.
            if (this.drive.ReadOnly)
            {
                return DokanResult.AccessDenied;
            }
            FileStream stream = this.OpenStream(fileName, info, System.IO.FileAccess.Write);
            lock (stream)
            {
                // In append mode the data goes to the current end: for a 5-byte file it lands at
                // offset 5, whatever offset says.
                stream.Position = info.WriteToEndOfFile ? stream.Length : offset;
                stream.Write(buffer, 0, buffer.Length);
                bytesWritten = buffer.Length;
            }
            if (info.Context == null)
            {
                stream.Dispose();
            }
            return DokanResult.Success;
        }

        public NtStatus FlushFileBuffers(string fileName, IDokanFileInfo info)
        {
            if (info.Context is FileStream)
            {
                ((FileStream)info.Context).Flush();
            }
            return DokanResult.Success;
        }

        public NtStatus GetFileInformation(string fileName, out FileInformation fileInfo, IDokanFileInfo info)
        {
            string path = this.GetPath(fileName);
            // DirectoryInfo is chosen only for an existing directory, so a missing path is tested
            // through FileInfo.Exists.
            FileSystemInfo item = Directory.Exists(path) ? (FileSystemInfo)new DirectoryInfo(path) : new FileInfo(path);
            // The out value is assigned even when the path is missing.
            fileInfo = new FileInformation();
            if (!item.Exists)
            {
                return DokanResult.FileNotFound;
            }
            fileInfo = this.Describe(item);
            return DokanResult.Success;
        }

        public NtStatus FindFiles(string fileName, out IList<FileInformation> files, IDokanFileInfo info)
        {
            files = new List<FileInformation>();
            foreach (FileSystemInfo item in new DirectoryInfo(this.GetPath(fileName)).GetFileSystemInfos())
            {
                files.Add(this.Describe(item));
            }
            return DokanResult.Success;
        }

        public NtStatus FindFilesWithPattern(string fileName, string searchPattern, out IList<FileInformation> files, IDokanFileInfo info)
        {
            files = new List<FileInformation>();
            return DokanResult.NotImplemented;
        }

        public NtStatus SetFileAttributes(string fileName, FileAttributes attributes, IDokanFileInfo info)
        {
            if (this.drive.ReadOnly)
            {
                return DokanResult.AccessDenied;
            }
            // Zero means no attributes to set, so nothing is written; with FixedFileAttributes the
            // call succeeds and leaves the source untouched.
            if (!this.drive.FixedFileAttributes && attributes != 0)
            {
                File.SetAttributes(this.GetPath(fileName), attributes);
            }
            return DokanResult.Success;
        }

        public NtStatus SetFileTime(string fileName, DateTime? creationTime, DateTime? lastAccessTime, DateTime? lastWriteTime, IDokanFileInfo info)
        {
            if (this.drive.ReadOnly)
            {
                return DokanResult.AccessDenied;
            }
            if (this.drive.FixedFileTimes)
            {
                return DokanResult.Success;
            }
            string path = this.GetPath(fileName);
            // A null time leaves that time alone; the Directory setters serve files as well.
            if (creationTime.HasValue)
            {
                Directory.SetCreationTime(path, creationTime.Value);
            }
            if (lastAccessTime.HasValue)
            {
                Directory.SetLastAccessTime(path, lastAccessTime.Value);
            }
            if (lastWriteTime.HasValue)
            {
                Directory.SetLastWriteTime(path, lastWriteTime.Value);
            }
            return DokanResult.Success;
        }

        /// <summary>
        /// Only checks whether the delete may happen; a directory path is refused, and the file
        /// goes in Cleanup once DeletePending is set.
        /// </summary>
        public NtStatus DeleteFile(string fileName, IDokanFileInfo info)
        {
            string path = this.GetPath(fileName);
            if (this.drive.ReadOnly || Directory.Exists(path))
            {
                return DokanResult.AccessDenied;
            }
            return File.Exists(path) ? DokanResult.Success : DokanResult.FileNotFound;
        }

        public NtStatus DeleteDirectory(string fileName, IDokanFileInfo info)
        {
            if (this.drive.ReadOnly)
            {
                return DokanResult.AccessDenied;
            }
            // One step of the enumeration is enough to know the directory is not empty.
            return Directory.EnumerateFileSystemEntries(this.GetPath(fileName)).GetEnumerator().MoveNext() ? DokanResult.DirectoryNotEmpty : DokanResult.Success;
        }

        public NtStatus MoveFile(string oldName, string newName, bool replace, IDokanFileInfo info)
        {
            string oldPath = this.GetPath(oldName);
            string newPath = this.GetPath(newName);
            bool exists = File.Exists(newPath) || Directory.Exists(newPath);
            // Replacing anything with a directory is refused; a file may replace a file when
            // replace is set.
            if (this.drive.ReadOnly || (exists && replace && info.IsDirectory))
            {
                return DokanResult.AccessDenied;
            }
            if (exists && !replace)
            {
                return DokanResult.FileExists;
            }
            // After this the info has no stream, and later calls on it use temporary streams.
            this.CloseStream(info);
            if (info.IsDirectory)
            {
                Directory.Move(oldPath, newPath);
            }
            else
            {
                // The replaced target is removed first because File.Move fails on an existing
                // destination; deleting a missing file does nothing.
                File.Delete(newPath);
                File.Move(oldPath, newPath);
            }
            lock (this.openedFiles)
            {
                // The entry is renamed only if the old name was open, and only one occurrence
                // moves.
                if (this.openedFiles.Remove(oldName))
                {
                    this.openedFiles.Add(newName);
                }
            }
            return DokanResult.Success;
        }

        /// <summary>
        /// Needs the stream stored by CreateFile; the file is grown or cut to exactly length.
        /// </summary>
        public NtStatus SetEndOfFile(string fileName, long length, IDokanFileInfo info)
        {
            if (this.drive.ReadOnly)
            {
                return DokanResult.AccessDenied;
            }
            ((FileStream)info.Context).SetLength(length);
            return DokanResult.Success;
        }

        public NtStatus SetAllocationSize(string fileName, long length, IDokanFileInfo info)
        {
            if (this.drive.ReadOnly)
            {
                return DokanResult.AccessDenied;
            }
            FileStream stream = (FileStream)info.Context;
            // Allocation can only shrink the file: for a 10-byte stream, 4 cuts it to 4 bytes,
            // while 20 leaves it at 10.
            if (length < stream.Length)
            {
                stream.SetLength(length);
            }
            return DokanResult.Success;
        }

        public NtStatus LockFile(string fileName, long offset, long length, IDokanFileInfo info)
        {
            ((FileStream)info.Context).Lock(offset, length);
            return DokanResult.Success;
        }

        public NtStatus UnlockFile(string fileName, long offset, long length, IDokanFileInfo info)
        {
            ((FileStream)info.Context).Unlock(offset, length);
            return DokanResult.Success;
        }

        public NtStatus GetDiskFreeSpace(out long freeBytesAvailable, out long totalNumberOfBytes, out long totalNumberOfFreeBytes, IDokanFileInfo info)
        {
            // Reports the volume that holds the source folder, found from the root of the full
            // path, such as C:\ or /.
            DriveInfo disk = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(this.drive.Source)));
            freeBytesAvailable = disk.AvailableFreeSpace;
            totalNumberOfBytes = disk.TotalSize;
            totalNumberOfFreeBytes = disk.TotalFreeSpace;
            return DokanResult.Success;
        }

        public NtStatus GetVolumeInformation(out string volumeLabel, out FileSystemFeatures features, out string fileSystemName, out uint maximumComponentLength, IDokanFileInfo info)
        {
            volumeLabel = "MirrorFs";
            features = FileSystemFeatures.CasePreservedNames | FileSystemFeatures.UnicodeOnDisk | FileSystemFeatures.PersistentAcls | FileSystemFeatures.SupportsRemoteStorage;
            fileSystemName = "NTFS";
            maximumComponentLength = 255;
            return DokanResult.Success;
        }

        public NtStatus GetFileSecurity(string fileName, out FileSystemSecurity security, AccessControlSections sections, IDokanFileInfo info)
        {
            security = null;
            return DokanResult.NotImplemented;
        }

        public NtStatus SetFileSecurity(string fileName, FileSystemSecurity security, AccessControlSections sections, IDokanFileInfo info)
        {
            return DokanResult.NotImplemented;
        }

        public NtStatus Mounted(string mountPoint, IDokanFileInfo info)
        {
            return DokanResult.Success;
        }

        public NtStatus Unmounted(IDokanFileInfo info)
        {
            return DokanResult.Success;
        }

        public NtStatus FindStreams(string fileName, out IList<FileInformation> streams, IDokanFileInfo info)
        {
            streams = new List<FileInformation>();
            return DokanResult.NotImplemented;
        }
    }
}
