/*
 * Sets UseLegacyServerByDefault to 0 for every provider in group 13. Rerunning the update leaves
 * the same values, and Down throws.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4058, "#11162: Update Providers set UseLegacyServerByDefault = 0 where GroupID=13")]
public class Migration4058 : Migration
{
    public override void Up()
	{
        Execute.Sql(@"
update Providers set UseLegacyServerByDefault = 0 where GroupID=13
GO

");
    }

    public override void Down()
    {
        throw new NotSupportedException();
    }
}
