using System;
using TalleRex.Base.OS.Contracts;

namespace TalleRex.Portal
{
    /// <summary>
    /// The identity of the machine the portal runs on, as the update dashboard lists it: what a local Windows
    /// system tells (its SID, its GUID); null elsewhere, where the dashboard reports the machine as unidentified.
    /// </summary>
    public static class OperatingSystemIdentity
    {
        public static string GetMachineSid(this IOperatingSystem os)
        {
            return (os as ILocalWindowsOperatingSystem)?.GetMachineSid();
        }

        public static Guid? GetMachineGuid(this IOperatingSystem os)
        {
            return (os as ILocalWindowsOperatingSystem)?.GetMachineGuid();
        }
    }
}
