/*
 * Bundles all collected device sections into one data contract, built either empty or from every
 * section at once. It also keeps an obsolete string view of the antivirus status that reads from
 * and writes to the Antivirus object.
 */
using System;
using System.Runtime.Serialization;

namespace TalleRex.Providers.WinAgent.Infos
{
    [AutoDataContract]
    [DataContract]
    public class SystemInfo
    {
        /// <summary>
        /// Leaves every section null, for callers that fill properties one at a time.
        /// </summary>
        public SystemInfo()
        {
        }

        /// <summary>
        /// Stores each argument reference as given, with no null checks. ScreenConnectID has no
        /// parameter and stays null.
        /// </summary>
        public SystemInfo(DeviceInfo_OS os, DeviceInfo_Network network, DeviceInfo_Software software,
            DeviceInfo_Bios bios, DeviceInfo_CPU cpu, DeviceInfo_DisksPhysical disksPhysical,
            DeviceInfo_DisksLogical disksLogical, DeviceInfo_Monitor monitor, DeviceInfo_Motherboard motherboard,
            DeviceInfo_System system, DeviceInfo_Firewall firewall, DeviceInfo_Updates updates, DeviceInfo_Ip ip,
            DeviceInfo_WsusServer wsusServer, DeviceInfo_Warranty warranty, 
            DeviceInfo_Drivers drivers, DeviceInfo_AntivirusInfo antiVirus)
        {
            OS = os;
            Network = network;
            Software = software;
            Bios = bios;
            CPU = cpu;
            DisksPhysical = disksPhysical;
            DisksLogical = disksLogical;
            Monitor = monitor;
            Motherboard = motherboard;
            System = system;
            Firewall = firewall;
            Antivirus = antiVirus;
            Updates = updates;
            Ip = ip;
            WsusServer = wsusServer;
            Warranty = warranty;
            Drivers = drivers;
        }

        [DataMember]
        public DeviceInfo_OS OS { get; set; }

        [DataMember]
        public DeviceInfo_Network Network { get; set; }

        [DataMember]
        public DeviceInfo_Software Software { get; set; }

        [DataMember]
        public DeviceInfo_Bios Bios { get; set; }

        [DataMember]
        public DeviceInfo_CPU CPU { get; set; }

        [DataMember]
        public DeviceInfo_DisksPhysical DisksPhysical { get; set; }

        [DataMember]
        public DeviceInfo_DisksLogical DisksLogical { get; set; }

        [DataMember]
        public DeviceInfo_Monitor Monitor { get; set; }

        [DataMember]
        public DeviceInfo_Motherboard Motherboard { get; set; }

        /// <summary>
        /// Inside this class the simple name System binds to this property, so a qualified name
        /// such as System.String written here would not reach the namespace.
        /// </summary>
        [DataMember]
        public DeviceInfo_System System { get; set; }

        [DataMember]
        public DeviceInfo_Firewall Firewall { get; set; }

        [DataMember]
        public DeviceInfo_Updates Updates { get; set; }

        [DataMember]
        public DeviceInfo_Ip Ip { get; set; }

        [DataMember]
        public DeviceInfo_WsusServer WsusServer { get; set; }

        [DataMember]
        public DeviceInfo_AntivirusInfo Antivirus { get; set; }

        [Obsolete]
        [DataMember]
        public string AntiVirusStatus
        {
            // Null whenever Antivirus is null.
            get => Antivirus?.Status;
            set
            {
                // Replaces the whole Antivirus object and keeps only the old Manufacturer: Status
                // "On" with Manufacturer "M", then setting "Off", gives a new object holding "Off"
                // and "M". Even a null value creates a non-null Antivirus. Both this and Antivirus
                // are data members, so when a deserializer sets both, the one set last wins.
                Antivirus = new DeviceInfo_AntivirusInfo {Status = value, Manufacturer = Antivirus?.Manufacturer};
            }
        }

        [DataMember]
        public string ScreenConnectID { get; set; }

        [DataMember]
        public DeviceInfo_Warranty Warranty { get; set; }

        [DataMember]
        public DeviceInfo_Drivers Drivers { get; set; }
    }
    
}
