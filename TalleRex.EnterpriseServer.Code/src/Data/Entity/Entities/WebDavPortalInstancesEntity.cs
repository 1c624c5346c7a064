using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of WebDavPortalInstances (migration 4887): a WebDAV portal site that registered itself,
    /// one per machine, with the URL and access token the update dashboard reaches it by.
    /// </summary>
    public partial class WebDavPortalInstancesEntity
    {
        [Key]
        public int Id { get; set; }
        public string MachineName { get; set; }
        public string ServicePath { get; set; }
        public string MachineSid { get; set; }
        public Guid? MachineGuid { get; set; }
        public string InternalUrl { get; set; }
        public string AccessToken { get; set; }
        public string Version { get; set; }
        public DateTimeOffset RegisteredUtc { get; set; }
    }
}
