/*
 * One network adapter's description, link state, name, virtual flag and hardware address. It is
 * not a DeviceInfo_Data subclass, and its connection type may be null.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class DeviceInfo_NetworkAdapter
    {
        public string InterfaceDescription { get; set; }

        public string MediaConnectState { get; set; }

        public string Name { get; set; }

        public bool Virtual { get; set; }

        public string PhysicalAddress { get; set; }

        public NetworkAdapterConnectionTypeEnum? ConnectionType { get; set; }
    }
}
