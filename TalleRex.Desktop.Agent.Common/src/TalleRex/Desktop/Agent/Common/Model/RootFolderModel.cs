/*
 * Plain holder pairing a URL string with a drive letter string.
 */
namespace TalleRex.Desktop.Agent.Common.Model
{
    public class RootFolderModel
    {
        public string Url { get; set; }
        public string DriveLetter { get; set; }
    }
}
