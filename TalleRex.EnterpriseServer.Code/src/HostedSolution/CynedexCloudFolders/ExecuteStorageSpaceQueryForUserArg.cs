/*
 * Property bag grouping a storage spaces proxy with a root folder and three strings (file server,
 * UNC path, URL); it has no behavior of its own.
 */
using TalleRex.Core.Server.Client;
using TalleRex.Providers.Base.OS;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders
{
    public class ExecuteStorageSpaceQueryForUserArg
    {
        public CynedexStorageSpacesProxy StorageSpacesProxy { get; set; }

        public SystemFile RootFolder { get; set; }
        public string FileServer { get; set; }
        public string UncPath { get; set; }
        public string Url { get; set; }
    }
}
