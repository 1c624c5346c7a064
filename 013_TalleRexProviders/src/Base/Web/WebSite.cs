using System;
using TalleRex.Providers.Base.Common;

// Declared by no folder; written with the members that the enterprise server's models read
// (010 StorageSpaces/SpaceMigrationWebsite.cs, HostedSolution/OrganizationMigration.cs).
namespace TalleRex.Providers.Base.Web
{
    /// <summary>
    /// A web site of a hosting space; Id, Name, PackageId and ServiceId come from the service item.
    /// </summary>
    [Serializable]
    public class WebSite : TalleRex.Providers.Base.Common.ServiceProviderItem
    {
        [Persistent]
        public int StorageSpaceId { get; set; }

        [Persistent]
        public string ContentPath { get; set; }

        [Persistent]
        public string LogsPath { get; set; }

        [Persistent]
        public string DataPath { get; set; }
    }

    /// <summary>
    /// A web site's SSL certificate; the enterprise server's letters and the web server contract
    /// hand it on, and no line of the first commit reads one of its members.
    /// </summary>
    [Serializable]
    public class SSLCertificate
    {
    }
}
