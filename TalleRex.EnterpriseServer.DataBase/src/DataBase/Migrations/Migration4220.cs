/*
 * Replaces dbo.WebDavCache with a memory-optimized table of the same columns, only when the helper
 * reports that the server supports memory tables and the current table is disk-based; cached rows
 * are not carried over, since the old table is renamed aside and then dropped.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// TransactionBehavior.None runs the script outside a migration transaction, because SQL Server
	/// refuses CREATE, ALTER and DROP of memory-optimized tables inside a user transaction.
	/// </summary>
	[Migration(4220, TransactionBehavior.None, "#11761: [Db Optimization] Convert to in-memory OLTP table WebDavCache")]
	public class Migration4220 : Migration
	{
		public override void Up()
		{
			if (MigrationHelper.SupportsMemoryTables(this))
			{
				// OBJECTPROPERTY yields NULL for a missing table, so the block is skipped then as
				// well as after conversion; the second batch drops CacheAllocatedQuotas_old if
				// that user table exists.
				Execute.Sql("\r\n"
				+ "IF OBJECTPROPERTY(OBJECT_ID('dbo.WebDavCache'),'TableIsMemoryOptimized') =0\r\n"
				+ "BEGIN\r\n"
				+ "    EXEC dbo.sp_rename @objname = N'[dbo].[WebDavCache]', @newname = N'WebDavCache_old', @objtype = N'OBJECT'\r\n"
				+ "    CREATE TABLE [dbo].[WebDavCache]\r\n"
				+ "    (\r\n"
				+ "	    [Id] [nvarchar](449)  NOT NULL,\r\n"
				+ "	    [Value] [varbinary](max) NOT NULL,\r\n"
				+ "	    [ExpiresAtTime] [datetime] NOT NULL,\r\n"
				+ "	    [SlidingExpirationInSeconds] [bigint] NULL,\r\n"
				+ "	    [AbsoluteExpiration] [datetime] NULL,\r\n"
				+ "\r\n"
				+ "     CONSTRAINT [WebDavCache1_primaryKey]  PRIMARY KEY NONCLUSTERED \r\n"
				+ "    (\r\n"
				+ "	    [Id] ASC\r\n"
				+ "    )\r\n"
				+ "    )WITH ( MEMORY_OPTIMIZED = ON , DURABILITY = SCHEMA_AND_DATA );\r\n"
				+ "    DROP TABLE WebDavCache_old;\r\n"
				+ "END\r\n"
				+ "GO\r\n"
				+ "\r\n"
				+ "if exists (select * from sysobjects where name='CacheAllocatedQuotas_old' and xtype='U')\r\n"
				+ "BEGIN\r\n"
				+ "    DROP TABLE CacheAllocatedQuotas_old;\r\n"
				+ "END\r\n");
			}
		}

		public override void Down()
		{
		}
	}
}
