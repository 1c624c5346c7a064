/*
 * Maps FileSystemAccess's file operations onto an SSH.NET SftpClient built from the given
 * connection. Nothing here calls Connect, so the client must be connected before any override
 * runs. Recursive deletes walk the remote tree, and NewLine comes from a round trip through a
 * temporary remote file.
 */
namespace TalleRex.Core
{
    using Renci.SshNet;
    using System.IO;
    public class SshFileSystem : FileSystemAccess
    {
        public ConnectionInfo ConnectionInfo => Sftp.ConnectionInfo;
        public SftpClient Sftp { get; private set; }

        public SshFileSystem(ConnectionInfo connection)
        {
            Sftp = new SftpClient(connection);
        }

        protected override void DeleteFile(string file)
        {
            Sftp.DeleteFile(file);
        }

        protected override void DeleteDirectory(string dir, bool recursive)
        {
            if (recursive)
                DeleteRecursive(dir);
            else
                Sftp.DeleteDirectory(dir);
        }

        private void DeleteRecursive(string dir)
        {
            // Children go first because an SFTP directory must be empty before it can be removed.
            // The dot entries are skipped so the walk never re-enters the same or parent
            // directory.
            foreach (var entry in Sftp.ListDirectory(dir))
            {
                if (entry.Name == "." || entry.Name == "..")
                    continue;
                if (entry.IsDirectory)
                    DeleteRecursive(entry.FullName);
                else
                    Sftp.DeleteFile(entry.FullName);
            }
            Sftp.DeleteDirectory(dir);
        }

        protected override void SaveRaw(Stream src, string path)
        {
            Sftp.UploadFile(src, path);
        }

        public override string NewLine
        {
            get
            {
                // Each read overwrites, then deletes, tmp.txt in the remote working directory.
                Sftp.WriteAllLines("tmp.txt", new string[] { "", "" });
                var result = Sftp.ReadAllText("tmp.txt");
                Sftp.DeleteFile("tmp.txt");
                return result;
            }
        }
    }
}
