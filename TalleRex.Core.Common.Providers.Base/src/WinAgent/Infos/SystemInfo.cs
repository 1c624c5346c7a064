/*
 * Aggregates every device inventory section into one snapshot. The parameterless constructor
 * leaves all sections null; the other takes seventeen sections and assigns each to its matching
 * property, leaving only ScreenConnectID unset. Antivirus data is reachable directly or through
 * the obsolete AntiVirusStatus string, whose setter replaces the Antivirus object.
 */
using System;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.WinAgent.Infos
{
    [AutoDataContract]
    public class SystemInfo
    {
        public SystemInfo()
        {
        }

        /// <summary>
        /// Parameter order differs from the assignment order below; each is matched by name, with
        /// antiVirus going to Antivirus.
        /// </summary>
        public SystemInfo(DeviceInfo_OS os, DeviceInfo_Network network, DeviceInfo_Software software,
            DeviceInfo_Bios bios, DeviceInfo_CPU cpu,
            DeviceInfo_DisksPhysical disksPhysical,
            DeviceInfo_DisksLogical disksLogical, DeviceInfo_Monitor monitor,
            DeviceInfo_Motherboard motherboard, DeviceInfo_System system,
            DeviceInfo_Firewall firewall, DeviceInfo_Updates updates, DeviceInfo_Ip ip, DeviceInfo_WsusServer wsusServer,
            DeviceInfo_Warranty warranty, DeviceInfo_Drivers drivers, DeviceInfo_AntivirusInfo antiVirus)
        {
            this.OS = os;
            Network = network;
            Software = software;
            Bios = bios;
            CPU = cpu;
            DisksPhysical = disksPhysical;
            DisksLogical = disksLogical;
            Monitor = monitor;
            Motherboard = motherboard;
            this.System = system;
            Firewall = firewall;
            Antivirus = antiVirus;
            Updates = updates;
            Ip = ip;
            WsusServer = wsusServer;
            Warranty = warranty;
            Drivers = drivers;
        }

        public DeviceInfo_OS OS { get; set; }

        public DeviceInfo_Network Network { get; set; }

        public DeviceInfo_Software Software { get; set; }

        public DeviceInfo_Bios Bios { get; set; }

        public DeviceInfo_CPU CPU { get; set; }

        public DeviceInfo_DisksPhysical DisksPhysical { get; set; }

        public DeviceInfo_DisksLogical DisksLogical { get; set; }

        public DeviceInfo_Monitor Monitor { get; set; }

        public DeviceInfo_Motherboard Motherboard { get; set; }

        public DeviceInfo_System System { get; set; }

        public DeviceInfo_Firewall Firewall { get; set; }

        public DeviceInfo_Updates Updates { get; set; }

        public DeviceInfo_Ip Ip { get; set; }

        public DeviceInfo_WsusServer WsusServer { get; set; }

        public DeviceInfo_AntivirusInfo Antivirus { get; set; }

        [Obsolete]
        public string AntiVirusStatus
        {
            // Null when Antivirus is null.
            get => Antivirus?.Status;
            set
            {
                // A new object replaces Antivirus rather than mutating it: Status takes the value
                // and Manufacturer is copied from the old object, or null if there was none; only
                // those two are set by this initializer. So assigning AntiVirusStatus after
                // Antivirus discards that object.
                Antivirus = new DeviceInfo_AntivirusInfo()
                {
                    Status = value,
                    Manufacturer = Antivirus?.Manufacturer
                };
            }
        }

        /// <summary>
        /// Not a constructor parameter, so it is set only through this property.
        /// </summary>
        public string ScreenConnectID { get; set; }

        public DeviceInfo_Warranty Warranty { get; set; }

        public DeviceInfo_Drivers Drivers { get; set; }
    }
}
