using System;
using System.IO;
using System.Threading;

namespace TalleRex.Desktop.Agent.Common.Services
{
    /// <summary>
    /// An auto-reset event that the agent's service sets for a program of the user's session, by name. On Windows it
    /// is the named event itself; elsewhere (Mono keeps named events inside one process) a plain stand-in: a file of
    /// that name in the temporary folder, which Set marks and the waiting side clears.
    /// </summary>
    public sealed class NamedEvent : IDisposable
    {
        private const string SetMark = "set";

        private readonly EventWaitHandle _handle;
        private readonly string _file;
        private readonly bool _created;

        private static bool IsWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

        private NamedEvent(EventWaitHandle handle, string file, bool created)
        {
            _handle = handle;
            _file = file;
            _created = created;
        }

        /// <summary>Creates the event, not set, under the name (e.g. Global\CredentialsChanged.{pid}).</summary>
        public static NamedEvent Create(string name)
        {
            if (IsWindows)
                return new NamedEvent(new EventWaitHandle(false, EventResetMode.AutoReset, name), null, true);

            File.WriteAllText(FileOf(name), string.Empty);
            return new NamedEvent(null, FileOf(name), true);
        }

        /// <summary>The event a program created under the name; WaitHandleCannotBeOpenedException when none did.</summary>
        public static NamedEvent OpenExisting(string name)
        {
            if (IsWindows)
                return new NamedEvent(EventWaitHandle.OpenExisting(name), null, false);

            if (!File.Exists(FileOf(name)))
                throw new WaitHandleCannotBeOpenedException("No handle of the given name exists: " + name);
            return new NamedEvent(null, FileOf(name), false);
        }

        public bool Set()
        {
            if (_handle != null)
                return _handle.Set();

            File.WriteAllText(_file, SetMark);
            return true;
        }

        /// <summary>True when the event was set within the timeout; it is then reset.</summary>
        public bool WaitOne(TimeSpan timeout)
        {
            if (_handle != null)
                return _handle.WaitOne(timeout);

            var until = DateTime.UtcNow + timeout;
            while (true)
            {
                if (File.Exists(_file) && File.ReadAllText(_file) == SetMark)
                {
                    File.WriteAllText(_file, string.Empty);
                    return true;
                }
                if (DateTime.UtcNow >= until)
                    return false;
                Thread.Sleep(100);
            }
        }

        /// <summary>On the creating side this also removes the stand-in's file.</summary>
        public void Dispose()
        {
            _handle?.Dispose();
            if (_created && _file != null)
                File.Delete(_file);
        }

        private static string FileOf(string name)
        {
            return Path.Combine(Path.GetTempPath(), name.Replace('\\', '.'));
        }
    }
}
