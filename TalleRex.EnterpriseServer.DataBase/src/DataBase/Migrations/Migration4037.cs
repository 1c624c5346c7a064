/*
 * Changes VeeamO365JobSessionLogs.Title to nvarchar(2048) NOT NULL. SQL Server rejects the ALTER
 * if any existing row has a NULL Title or a value too long for the new size.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4037, "#10907: ConnectWise Integration of Service Desk Plus Cloud and ConnectWise Manage")]
    public class Migration4037 : Migration
    {
        public override void Up()
        {
            Execute.Sql("ALTER TABLE VeeamO365JobSessionLogs ALTER COLUMN Title nvarchar(2048) NOT NULL;");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
