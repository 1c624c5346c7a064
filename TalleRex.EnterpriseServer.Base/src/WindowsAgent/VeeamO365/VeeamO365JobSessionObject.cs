/*
 * Records how one item, identified by VeeamObjectId with its type and name, fared in a job
 * session.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365
{
    public class VeeamO365JobSessionObject
    {
        public string VeeamObjectId { get; set; }
        public VeeamO365JobSessionObjectStatus Status { get; set; }
        public VeeamO365ObjectType ObjectType { get; set; }
        public string ObjectName { get; set; }
    }
}
