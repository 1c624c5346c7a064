using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace TalleRex.Desktop.Agent.Common.Services
{
    /// <summary>
    /// File and folder removal that logs instead of failing: a file or folder that cannot be removed
    /// is left in place.
    /// </summary>
    public class FileService : Singleton<FileService>
    {
        private FileService()
        {
        }

        public bool ExistsFile(string path)
        {
            return File.Exists(path);
        }

        public void DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch (Exception e)
            {
                Log.Error(e, "DeleteFile " + path);
            }
        }

        public void DeleteDirectory(string path)
        {
            try
            {
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
            }
            catch (Exception e)
            {
                Log.Error(e, "DeleteDirectory " + path);
            }
        }
    
        /// <summary>
        /// Deletes the copies that file sync (OneDrive) makes of a file when two versions meet:
        /// "name-MACHINE.ext" and "name (2).ext" beside "name.ext", never "name.ext" itself. With
        /// includeFolders the same copies of a folder "name" go too.
        /// </summary>
        public void DeleteConflictCopies(string folder, string baseName, string extension, bool includeFolders)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return;
            var copy = new Regex("^" + Regex.Escape(baseName) + @"(-[^\\/]+| \(\d+\))$", RegexOptions.IgnoreCase);
            foreach (var file in Directory.GetFiles(folder, baseName + "*." + extension)
                .Where(f => copy.IsMatch(Path.GetFileNameWithoutExtension(f))))
                DeleteFile(file);
            if (includeFolders)
            {
                foreach (var directory in Directory.GetDirectories(folder, baseName + "*")
                    .Where(d => copy.IsMatch(Path.GetFileName(d))))
                    DeleteDirectory(directory);
            }
        }

        /// <summary>
        /// Creates (or replaces) a Windows shortcut through the shell's WScript.Shell object.
        /// </summary>
        public void CreateShortcut(string targetPath, string shortcutPath, string iconPath, string description,
            string arguments, string workingDirectory, string hotkey)
        {
            var shortcut = OpenShortcut(shortcutPath);
            Set(shortcut, "TargetPath", targetPath);
            Set(shortcut, "Arguments", arguments ?? string.Empty);
            Set(shortcut, "Description", description ?? string.Empty);
            if (!string.IsNullOrEmpty(iconPath))
                Set(shortcut, "IconLocation", iconPath);
            if (!string.IsNullOrEmpty(workingDirectory))
                Set(shortcut, "WorkingDirectory", workingDirectory);
            if (!string.IsNullOrEmpty(hotkey))
                Set(shortcut, "Hotkey", hotkey);
            shortcut.GetType().InvokeMember("Save", BindingFlags.InvokeMethod, null, shortcut, null);
        }

        /// <summary>
        /// The target of a shortcut, or null when there is no such shortcut.
        /// </summary>
        public string GetShortcutTarget(string shortcutPath)
        {
            if (!File.Exists(shortcutPath))
                return null;
            var shortcut = OpenShortcut(shortcutPath);
            return shortcut.GetType().InvokeMember("TargetPath", BindingFlags.GetProperty, null, shortcut, null) as string;
        }

        private static object OpenShortcut(string shortcutPath)
        {
            var shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell", true));
            return shell.GetType().InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object[] { shortcutPath });
        }

        private static void Set(object shortcut, string property, string value)
        {
            shortcut.GetType().InvokeMember(property, BindingFlags.SetProperty, null, shortcut, new object[] { value });
        }
    }
}
