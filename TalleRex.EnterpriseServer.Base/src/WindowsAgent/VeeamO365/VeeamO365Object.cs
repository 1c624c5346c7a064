/*
 * Identifies one item by its type, VeeamId string and display name.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365
{
    public class VeeamO365Object
    {
        public VeeamO365ObjectType Type { get; set; }

        public string VeeamId { get; set; }

        public string Name { get; set; }
    }
}
