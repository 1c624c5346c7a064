namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    // The constructors of TalleRex.Providers.Base's copy of SystemInfo (TalleRex.Providers.Base src/WinAgent/Infos/SystemInfo.cs), with the
    // two parts this copy adds (Tpm, WindowsUpdateSettings) as the last arguments, in the order the
    // agent passes them (TalleRex.Desktop.Agent.Common.Service src/Model/DeviceInfo.cs).
    public partial class SystemInfo
    {
        public SystemInfo()
        {
        }

        public SystemInfo(DeviceInfo_OS os, DeviceInfo_Network network, DeviceInfo_Software software,
            DeviceInfo_Bios bios, DeviceInfo_CPU cpu, DeviceInfo_DisksPhysical disksPhysical,
            DeviceInfo_DisksLogical disksLogical, DeviceInfo_Monitor monitor, DeviceInfo_Motherboard motherboard,
            DeviceInfo_System system, DeviceInfo_Firewall firewall, DeviceInfo_Updates updates, DeviceInfo_Ip ip,
            DeviceInfo_WsusServer wsusServer, DeviceInfo_Warranty warranty,
            DeviceInfo_Drivers drivers, DeviceInfo_AntivirusInfo antiVirus, DeviceInfo_Tpm tpm,
            DeviceInfo_WindowsUpdateSettings windowsUpdateSettings)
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
            Tpm = tpm;
            WindowsUpdateSettings = windowsUpdateSettings;
        }
    }
}
