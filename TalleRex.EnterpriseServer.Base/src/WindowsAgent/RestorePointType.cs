/*
 * Restore point kind: Full 0 (the default), Rollback 1, Increment 2.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum RestorePointType
    {
        Full,
        Rollback,
        Increment
    }
}
