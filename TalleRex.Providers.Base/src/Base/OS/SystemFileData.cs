using System;

namespace TalleRex.Providers.Base.OS
{
    /// <summary>
    /// A file that IFilesController.GetFilesByPaths hands on (TalleRex.EnterpriseServer's esFilesController returns it as it is): its path in the
    /// space as asked, its name and its content.
    /// </summary>
    [Serializable]
    public class SystemFileData
    {
        public string Path { get; set; }
        public string Name { get; set; }
        public byte[] Content { get; set; }
    }
}
