/*
 * Adds a required IsDataComplete bit column to SmileBackDataHistory when sys.columns shows that it
 * is missing.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4579, "[#13238] Add IsDataComplete column to SmileBackDataHistory to prevent duplicate API requests")]
	public class Migration4579 : Migration
	{
		public override void Up()
		{
			// Because the column is NOT NULL with DEFAULT 1, SQL Server fills every existing row
			// with 1, and later inserts that omit the column also get 1.
			Execute.Sql(
				@"
                IF NOT EXISTS (SELECT * FROM sys.columns 
                              WHERE object_id = OBJECT_ID(N'[dbo].[SmileBackDataHistory]') 
                              AND name = 'IsDataComplete')
                BEGIN
                    ALTER TABLE [dbo].[SmileBackDataHistory]
                    ADD [IsDataComplete] [bit] NOT NULL DEFAULT 1;
                END
            ");
		}

		public override void Down()
		{
			throw new NotImplementedException();
		}
	}
}
