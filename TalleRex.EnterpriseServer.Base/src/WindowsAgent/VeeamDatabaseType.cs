/*
 * Database engine: MsSql 0 (the default), PostgreSql 1.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    public enum VeeamDatabaseType
    {
        MsSql,
        PostgreSql,
    }
}
