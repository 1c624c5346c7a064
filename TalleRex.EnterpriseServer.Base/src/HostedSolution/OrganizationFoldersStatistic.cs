/*
 * Collects folder statistics in four dictionaries. Personal folders map each int key to one
 * SystemFile, and read-only and read-write shared folders each map an int key to a SystemFile
 * list. Folder permissions map a string key to an ESPermission list.
 */
using System.Collections.Generic;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.OS;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class OrganizationFoldersStatistic
    {
        public OrganizationFoldersStatistic()
        {
            // All four start empty, so callers can add without a null check; Add on an existing
            // key throws, while the indexer replaces.
            UsersWithPersonalFolders = new Dictionary<int, SystemFile>();
            UsersWithReadOnlySharedFolders = new Dictionary<int, List<SystemFile>>();
            UsersWithReadWriteSharedFolders = new Dictionary<int, List<SystemFile>>();
            FoldersPermissions = new Dictionary<string, List<ESPermission>>();
        }

        public Dictionary<int, SystemFile> UsersWithPersonalFolders { get; set; }
        public Dictionary<int, List<SystemFile>> UsersWithReadOnlySharedFolders { get; set; }
        public Dictionary<int, List<SystemFile>> UsersWithReadWriteSharedFolders { get; set; }
        public Dictionary<string, List<ESPermission>> FoldersPermissions { get; set; }
    }
}
