using System;

namespace TalleRex.EnterpriseServer.Base.Virtualization
{
    // Keys in this Enum must equals quals with ParameterKey.ParamKey as Int32!
    public enum VmTemplateParameterKey
    {
        /// <summary>
        /// Each value is read as Int32 and must be the same as ParameterKey.ParamKey for the same
        /// parameter. Renumbering or reusing a number breaks that match.
        /// </summary>
        Cpu = 1,
        Hdd = 2,
        Ram = 3,
        Generation = 4,
        HddIoPsMin = 5,
        HddIoPsMax = 6,
        Snapshots = 7,
        DvdInstalled = 8,
        BootFromCd = 9,
        NumLock = 10,
        DisableSecureBoot = 11,
        DynamicMemory = 12,
        DynamicMemoryMin = 13,
        DynamicMemoryMax = 14,
        DynamicMemoryBuffer = 15,
        DynamicMemoryWeight = 16,
        // The names the portal's VPS 2016 template and server screens use for the keys above.
        CpuCores = Cpu,
        HddSize = Hdd,
        RamSize = Ram,
        HddIopsMin = HddIoPsMin,
        HddIopsMax = HddIoPsMax,
        IopsMin = HddIoPsMin,
        IopsMax = HddIoPsMax,
        NumLockEnabled = NumLock,
        SecureBootDisabled = DisableSecureBoot,
        DynamicMemoryEnabled = DynamicMemory,
        DynamicMemoryMinimumBytes = DynamicMemoryMin,
        DynamicMemoryMaximumBytes = DynamicMemoryMax,
        DynamicMemoryPercentBuffer = DynamicMemoryBuffer
    }
}
