/*
 * Removes the three RDS2016 quotas (collections, servers and users) along with every plan, package
 * and cached allocation row that uses them. For each quota name the script looks up its id and
 * deletes the dependent rows from the three referencing tables. Only after all three names are
 * handled does it delete the Quotas rows themselves, so no referencing row is left pointing at a
 * removed id.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2183, "RDS - combine quotas")]
    public class Migration2183 : Migration
    {
        public override void Up()
        {
            // A quota name that is missing leaves its variable NULL, and QuotaID = NULL matches no
            // row, so running the script on an already cleaned database deletes nothing.
            Execute.Sql(@"
DECLARE @RDS2016CollectionsId NVARCHAR(20), @RDS2016ServersId NVARCHAR(20), @RDS2016UsersId NVARCHAR(20);

SELECT @RDS2016CollectionsId  = QuotaID
  FROM [dbo].[Quotas] where QuotaName = 'RDS2016.Collections';
DELETE
FROM [dbo].[HostingPlanQuotas] where QuotaID = @RDS2016CollectionsId 
DELETE
FROM [dbo].[PackageQuotas] where QuotaID = @RDS2016CollectionsId 
DELETE
FROM [dbo].[CacheAllocatedQuotas] where QuotaID = @RDS2016CollectionsId 

SELECT @RDS2016ServersId  = QuotaID
  FROM [dbo].[Quotas] where QuotaName = 'RDS2016.Servers';
DELETE
FROM [dbo].[HostingPlanQuotas] where QuotaID = @RDS2016ServersId 
DELETE
FROM [dbo].[PackageQuotas] where QuotaID = @RDS2016ServersId 
DELETE
FROM [dbo].[CacheAllocatedQuotas] where QuotaID = @RDS2016ServersId 

SELECT @RDS2016UsersId  = QuotaID
  FROM [dbo].[Quotas] where QuotaName = 'RDS2016.Users';
DELETE
FROM [dbo].[HostingPlanQuotas] where QuotaID = @RDS2016UsersId 
DELETE
FROM [dbo].[PackageQuotas] where QuotaID = @RDS2016UsersId 
DELETE
FROM [dbo].[CacheAllocatedQuotas] where QuotaID = @RDS2016UsersId 

DELETE
  FROM [dbo].[Quotas] where QuotaName = 'RDS2016.Collections';
  DELETE
  FROM [dbo].[Quotas] where QuotaName = 'RDS2016.Servers';
  DELETE
  FROM [dbo].[Quotas] where QuotaName = 'RDS2016.Users';
GO
");

        }


        public override void Down()
        {
        }
    }
}
