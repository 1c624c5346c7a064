using System;
using System.IO;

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
    }
}
