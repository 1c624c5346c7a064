/*
 * Drops four stored procedures from dbo: GetExchangeAccountsCount, GetOrganizationO365UsersCount,
 * GetOrganizationO365GroupsCount and GetOrganizationO365DomainsCount.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4230, "#11821:Move stored procedures to EF")]
public class Migration4230 : Migration
{
    public override void Up()
    {
        // Each DROP has its own existence check, so a database that has already lost some of these
        // procedures still migrates without error. The leading GO only closes an empty batch.
        Execute.Sql(@"
                GO
                IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeAccountsCount') DROP PROCEDURE [dbo].[GetExchangeAccountsCount]
                IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetOrganizationO365UsersCount') DROP PROCEDURE [dbo].[GetOrganizationO365UsersCount]
                IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetOrganizationO365GroupsCount') DROP PROCEDURE [dbo].[GetOrganizationO365GroupsCount]
                IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetOrganizationO365DomainsCount') DROP PROCEDURE [dbo].[GetOrganizationO365DomainsCount]
                GO");
    }

    public override void Down()
    {
    }
}
