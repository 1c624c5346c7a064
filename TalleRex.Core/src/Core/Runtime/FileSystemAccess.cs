using System;
using System.IO;

namespace TalleRex.Core
{
    /// <summary>
    /// Access to a file system: this machine's by default; subclasses reach others (SshFileSystem
    /// over SFTP) or add what only Unix has (UnixFileSystemAccess).
    /// </summary>
    public class FileSystemAccess
    {
        protected virtual void DeleteFile(string file)
        {
            File.Delete(file);
        }

        protected virtual void DeleteDirectory(string dir, bool recursive)
        {
            Directory.Delete(dir, recursive);
        }

        /// <summary>Writes the stream's content to the file at path, replacing it.</summary>
        protected virtual void SaveRaw(Stream src, string path)
        {
            using (var file = File.Create(path))
            {
                src.CopyTo(file);
            }
        }

        /// <summary>The line break of the file system's text files.</summary>
        public virtual string NewLine => Environment.NewLine;

        /// <summary>Makes link point at target.</summary>
        public virtual void Link(string link, string target, FileLinkType mode = FileLinkType.Soft)
        {
            throw new NotSupportedException("This file system has no links.");
        }

        protected virtual void Unlink(string link)
        {
            throw new NotSupportedException("This file system has no links.");
        }

        /// <summary>Sets the "user:group" owning a file; only Unix file systems have them.</summary>
        protected virtual void SetUnixFileOwner(string ownerAndGroup, string file)
        {
            throw new NotSupportedException("Unix owners exist only on Unix file systems.");
        }

        /// <summary>The "user:group" owning a file.</summary>
        protected virtual string GetUnixFileOwner(string file)
        {
            throw new NotSupportedException("Unix owners exist only on Unix file systems.");
        }

        protected virtual void SetUnixFilePermission(UnixPermission permission, string file)
        {
            throw new NotSupportedException("Unix permissions exist only on Unix file systems.");
        }

        protected virtual UnixPermission GetUnixFilePermission(string file)
        {
            throw new NotSupportedException("Unix permissions exist only on Unix file systems.");
        }
    }
}
