using System.IO;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.Common;

/// <summary>
/// File-name helpers for the files the server builds (report attachments, exported certificates).
/// </summary>
public static class FileUtils
{
    /// <summary>
    /// The name with every character that a file name may not hold replaced by '_'.
    /// </summary>
    public static string SanitizeFileName(string name)
    {
        if (string.IsNullOrEmpty(name))
            return name;
        char[] invalid = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }).ToArray();
        return new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
    }
}
