/*
 * Implements Unix file access with Mono.Unix.Native system calls for ownership and permissions,
 * and with Shell.Bash for links. Owner lookups are cached under a lock, so repeated chown calls
 * with the same "user:group" string skip the user and group database lookups. Paths passed to the
 * shell are single-quoted first.
 */
using System;
using Mono.Unix.Native;
using System.Runtime.Remoting;

namespace TalleRex.Core
{
    public class UnixFileSystemAccess : FileSystemAccess
    {
        /// <summary>
        /// The last owner string and the ids it resolved to, read and written only under Lock so
        /// the three stay consistent.
        /// </summary>
        private string lastOwnerAndGroup;
        private uint lastUid;
        private uint lastGid;

        private object Lock = new object();
        
        
        public UnixFileSystemAccess()
        {
        }

        protected override void SetUnixFileOwner(string ownerAndGroup, string file)
        {

            lock (Lock)
            {
                // A new string is resolved once. The user's primary group is the default gid,
                // replaced when a group follows the colon, so "www" uses the user's group and
                // "www:adm" uses adm.
                if (ownerAndGroup != lastOwnerAndGroup)
                {
                    var parts = ownerAndGroup.Split(':');
                    var user = Mono.Unix.Native.Syscall.getpwnam(parts[0]);
                    lastUid = user.pw_uid;
                    lastGid = user.pw_gid;
                    if (parts.Length > 1)
                    {
                        var group = Mono.Unix.Native.Syscall.getgrnam(parts[1]);
                        lastGid = group.gr_gid;
                    }
                    lastOwnerAndGroup = ownerAndGroup;
                }
                Mono.Unix.Native.Syscall.chown(file, lastUid, lastGid);
            }
        }

        protected override void SetUnixFilePermission(UnixPermission permission, string file)
        {
            Mono.Unix.Native.Syscall.chmod(file, (FilePermissions)permission);
        }

        protected override UnixPermission GetUnixFilePermission(string file)
        {
            Stat stat;

            Mono.Unix.Native.Syscall.stat(file, out stat);

            // The whole st_mode, including any file-type bits, is cast to UnixPermission.
            return (UnixPermission)stat.st_mode;
        }

        protected override string GetUnixFileOwner(string file)
        {
            Stat stat;

            Mono.Unix.Native.Syscall.stat(file, out stat);

            // Builds "user:group", the same form SetUnixFileOwner accepts.
            return Mono.Unix.Native.Syscall.getpwuid(stat.st_uid).pw_name + ":" +
                   Mono.Unix.Native.Syscall.getgrgid(stat.st_gid).gr_name;
        }

        private static string Quote(string value)
        {
            // Each embedded quote becomes '\'' so the shell sees one literal word, for example
            // it's becomes 'it'\''s'; null gives ''.
            return "'" + (value ?? "").Replace("'", "'\\''") + "'";
        }

        public override void Link(string link, string target, FileLinkType mode = FileLinkType.Soft)
        {
            // Soft mode adds -s, and any other mode runs plain ln, which makes a hard link; the
            // target comes before the link name, as ln expects.
            Shell.Bash.Execute("ln", mode == FileLinkType.Soft ? "-s " + Quote(target) + " " + Quote(link) : Quote(target) + " " + Quote(link));
        }

        protected override void Unlink(string link)
        {
            Shell.Bash.Execute("unlink", Quote(link));
        }

    }
}
