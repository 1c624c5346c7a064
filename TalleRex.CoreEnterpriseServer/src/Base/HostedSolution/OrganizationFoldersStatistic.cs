using TalleRex.Core.Common.Providers.Base.OS;
using System.Collections.Generic;

namespace TalleRex.CoreEnterpriseServer.Base.HostedSolution
{
    /// <summary>
    /// Groups folder data by user and by folder, so one shared folder can appear under several
    /// users and once in FoldersPermissions.
    /// </summary>
    public class OrganizationFoldersStatistic
    {

        /// <summary>For personal folders.</summary>
        /// <remarks>Key - UserId, Value - Personal folder.</remarks>
        public Dictionary<int, SystemFile> UsersWithPersonalFolders { get; set; }
        /// <summary>For common shared read only folders.</summary>
        /// <remarks>Key - UserId, Value - List Shared ReadOnly folders for user.</remarks>
        public Dictionary<int, List<SystemFile>> UsersWithReadOnlySharedFolders { get; set; }
        /// <summary>For common shared read write folders.</summary>
        /// <remarks>Key - UserId, Value - List Shared ReadWrite folders for user.</remarks>
        public Dictionary<int, List<SystemFile>> UsersWithReadWriteSharedFolders { get; set; }
        /// <summary>All shared folders.</summary>
        /// <remarks>Key - folder, Value - list permissions.</remarks>
        public Dictionary<string, List<ESPermission>> FoldersPermissions { get; set; }

        /// <summary>
        /// Every dictionary starts empty rather than null, so callers can add or enumerate without
        /// null checks.
        /// </summary>
        public OrganizationFoldersStatistic()
        {
            UsersWithPersonalFolders = new Dictionary<int, SystemFile>();
            UsersWithReadOnlySharedFolders = new Dictionary<int, List<SystemFile>>();
            UsersWithReadWriteSharedFolders = new Dictionary<int, List<SystemFile>>();
            FoldersPermissions = new Dictionary<string, List<ESPermission>>();
        }
    }
}
