/*
 * Lists the database engines that the enterprise server data layer distinguishes.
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
