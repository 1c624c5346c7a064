/*
 * Parameter keys run from Cpu = 1 up to DynamicMemoryWeight = 16.
 */
namespace TalleRex.EnterpriseServer
{
    public enum VmTemplateParameterKey
    {
        Cpu = 1,
        /// <summary>
        /// Hdd is 2, and inserting a key here would renumber every later key.
        /// </summary>
        Hdd,
        Ram,
        Generation,
        HddIoPsMin,
        HddIoPsMax,
        Snapshots,
        DvdInstalled,
        BootFromCd,
        NumLock,
        DisableSecureBoot,
        DynamicMemory,
        DynamicMemoryMin,
        DynamicMemoryMax,
        DynamicMemoryBuffer,
        DynamicMemoryWeight
    }
}
