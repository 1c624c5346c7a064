/*
 * Flat record pairing a service's ID, name and server with a package's ID and name.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Servers
{
    public class PackageServiceInfo
    {
        public int ServiceID { get; set; }
        public string ServiceName { get; set; }

        public string ServerName { get; set; }

        public int PackageId { get; set; }

        public string PackageName { get; set; }
    }
}
