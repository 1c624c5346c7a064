/*
 * Names six database engines; SqlServer has the value 0.
 */
namespace TalleRex.EnterpriseServer.Data
{
    public enum DbType
    {
        SqlServer,
        SqlCompact,
        MySQL,
        PostgreSQL,
        SQLite,
        Oracle
    }
}
