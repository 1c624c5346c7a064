using System;
using TalleRex.Providers.Base.Common;

// The enterprise server's models read it (TalleRex.EnterpriseServer.Base StorageSpaces/SpaceMigrationWebsite.cs,
// HostedSolution/OrganizationMigration.cs).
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

        // The accounts TalleRex.EnterpriseServer.Code's WebServerController granted Web Management and Web Deploy publishing access to the site,
        // kept so that it can revoke them and change their passwords.
        [Persistent]
        public string WebManagementAccessAccount { get; set; }

        [Persistent]
        public string WebDeployPublishingAccount { get; set; }
    }

    /// <summary>
    /// A web site's SSL certificate; the enterprise server's letters and the web server contract
    /// hand it on.
    /// </summary>
    [Serializable]
    public class SSLCertificate
    {
        // The columns of TalleRex.EnterpriseServer.DataBase's SSLCertificates rows (GetAllSslCertificatesToRenew, GetSSLCertificateByID ...), which
        // TalleRex.EnterpriseServer.Code's WebServerController maps onto this class and hands to the web server's certificate calls.
        public int Id { get; set; }
        public int UserID { get; set; }
        public int SiteID { get; set; }
        public string FriendlyName { get; set; }
        public string Hostname { get; set; }
        public string DistinguishedName { get; set; }
        public string CSR { get; set; }
        public int CSRLength { get; set; }
        public string Certificate { get; set; }
        public byte[] Hash { get; set; }
        public bool Installed { get; set; }
        public bool IsRenewal { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ExpiryDate { get; set; }
        public string SerialNumber { get; set; }
        public int PreviousId { get; set; }
        public bool IsLetsEncryptCertificate { get; set; }
        public string SAN { get; set; }
    }
}
