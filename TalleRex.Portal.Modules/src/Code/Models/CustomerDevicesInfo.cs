/*
 * Carries a customer's name, package id and one DeviceInfo record together as a single object.
 */
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal.Code.Models
{
    public class CustomerDevicesInfo
    {
        public string CustomerName { get; set; }
        public int PackageId { get; set; }
        public DeviceInfo DeviceInfo { get; set; }
    }
}
