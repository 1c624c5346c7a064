using System;

namespace TalleRex.Base.OS.Contracts
{
    /// <summary>
    /// The operating system of the running process.
    /// </summary>
    public interface IOperatingSystem
    {
    }

    /// <summary>
    /// What only a local Windows system can tell: the identity of the machine.
    /// </summary>
    public interface ILocalWindowsOperatingSystem : IOperatingSystem
    {
        string GetMachineSid();

        Guid? GetMachineGuid();
    }
}
