using System;

// The virtualization (Hyper-V 2016) models that the enterprise server's
// IVirtualizationServerController hands to the portal (TalleRex.Portal.Modules's VPS2016 screens and policy settings, TalleRex.WebPortal's
// network grids), which those read and set.
namespace TalleRex.Providers.Virtualization
{
    /// <summary>An OS template or DVD image of the virtualization library (the VPS policy's lists).</summary>
    [Serializable]
    public class LibraryItem
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Path { get; set; }
        public int ProcessVolume { get; set; }
        public bool LegacyNetworkAdapter { get; set; }
        public bool RemoteDesktop { get; set; }
        public bool ProvisionComputerName { get; set; }
        public bool ProvisionAdministratorPassword { get; set; }
        public bool ProvisionNetworkAdapters { get; set; }
        public string[] SysprepFiles { get; set; }
    }

    /// <summary>A network of a machine or space: its addressing and the addresses on its adapter.</summary>
    [Serializable]
    public class NetworkAdapterDetails
    {
        public bool IsDHCP { get; set; }
        public string NetworkFormat { get; set; }
        public string SubnetMask { get; set; }
        public NetworkAdapterIPAddress[] IPAddresses { get; set; }
    }

    [Serializable]
    public class NetworkAdapterIPAddress
    {
        public int AddressId { get; set; }
        public string IPAddress { get; set; }
        public string SubnetMask { get; set; }
        public string DefaultGateway { get; set; }
        public bool IsPrimary { get; set; }
    }

    /// <summary>A network adapter of a machine: its name, MAC address and the switch it is on.</summary>
    [Serializable]
    public class VirtualMachineNetworkAdapter
    {
        public string Name { get; set; }
        public string MacAddress { get; set; }
        public string SwitchName { get; set; }
    }
}
