/*
 * Flat record describing a service by ID, name, group, display name, hosting server and free-text
 * comments.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Servers
{
    public class VirtualServiceInfo
    {
        public int ServiceId { get; set; }
        public string ServiceName { get; set; }

        public int GroupId { get; set; }

        public string DisplayName { get; set; }

        public string ServerName { get; set; }

        public string Comments { get; set; }
    }
}
