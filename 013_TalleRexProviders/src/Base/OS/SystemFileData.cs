using System;

namespace TalleRex.Providers.Base.OS
{
    /// <summary>
    /// A file that IFilesController.GetFilesByPaths hands on (023's esFilesController returns it as it is); written from
    /// those callers, which read none of its members yet.
    /// </summary>
    [Serializable]
    public class SystemFileData
    {
    }
}
