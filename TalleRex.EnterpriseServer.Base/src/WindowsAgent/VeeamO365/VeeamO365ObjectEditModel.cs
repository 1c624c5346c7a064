/*
 * Carries a change to one item's archived flag, keyed by device and VeeamId.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365
{
    public class VeeamO365ObjectEditModel
    {
        public int DeviceId { get; set; }
        public string VeeamId { get; set; }
        public bool IsArchived { get; set; }
    }
}
