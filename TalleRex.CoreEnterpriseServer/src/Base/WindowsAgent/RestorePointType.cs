/*
 * Restore point kinds: Full is 0, Rollback 1 and Increment 2.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent
{
    public enum RestorePointType
    {
        Full = 0,
        Rollback,
        Increment
    }
}
