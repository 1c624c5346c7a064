/*
 * Records a folder's name, quota, quota type and drive letter as plain settable values.
 */
using TalleRex.Providers.Base.OS;

namespace TalleRex.EnterpriseServer.Base.HostedSolution.CynedexCloudFolders
{
    public class PersonalFolderAuditLog
    {
        public string FolderName { get; set; }

        public int Quota { get; set; }

        public QuotaType QuotaType { get; set; }

        public string DriveLetter { get; set; }
    }
}
