using System.Management;

namespace TalleRex.Desktop.Agent.Common.Service.Model
{
    /// <summary>
    /// Product types for Windows operating systems
    /// (based on Wmi Win32_OperationSystem ProductType)
    /// </summary>
    public enum WindowsVersionInfoProductTypeEnum
    {
        /// <summary>
        /// Values match Win32_OperatingSystem ProductType, so they must not be renumbered.
        /// </summary>
        WorkStation = 1,    //VER_NT_WORKSTATION
        DomainController = 2,  //VER_NT_DOMAIN_CONTROLLER
        Server = 3  //VER_NT_SERVER
    }
}
