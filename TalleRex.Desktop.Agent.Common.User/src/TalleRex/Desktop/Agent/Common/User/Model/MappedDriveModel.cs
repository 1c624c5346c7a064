namespace TalleRex.Desktop.Agent.Common.User.Model
{
    /// <summary>
    /// A drive of the older mapping cache (AppData.xml, then the MappedDrives user setting):
    /// S is the folder's id, U the drive letter it was mapped to.
    /// </summary>
    public class MappedDriveModel
    {
        public string S { get; set; }
        public string U { get; set; }
    }
}
