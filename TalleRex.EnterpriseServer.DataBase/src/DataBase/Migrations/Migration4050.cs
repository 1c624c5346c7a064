/*
 * Widens VeeamO365JobSessionLogs.Title to nvarchar(max) and keeps it NOT NULL. SQL Server rejects
 * the change if any existing row has a NULL title, and Down cannot undo it.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4050, "#11156: VeeamO365 sync error")]
public class Migration4050: Migration
{
    // language=SQL
	private const string Sql = @"
ALTER TABLE VeeamO365JobSessionLogs ALTER COLUMN Title nvarchar(max) NOT NULL;
";
	public override void Up()
	{
		Execute.Sql(Sql);
	}

	public override void Down()
	{
		throw new NotSupportedException();
	}
}
