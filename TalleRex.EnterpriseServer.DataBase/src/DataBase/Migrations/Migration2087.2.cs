/*
 * Deletes three EnterpriseStorage2016 quota definitions together with every hosting plan's use of
 * them; Down throws, so the removal is one-way.
 */
using System;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [FluentMigrator.Migration(2087, "#960 Remove unnecessary quotas")]
    public class Migration2087 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // Plan rows are deleted first because their subqueries find quota IDs by name; once
            // the Quotas rows were gone those lookups would match nothing and the
            // HostingPlanQuotas rows would stay. Names that are already absent just delete zero
            // rows.
            Execute.Sql
                (@"
                   DELETE FROM HostingPlanQuotas WHERE QuotaID IN (SELECT  QuotaID FROM [dbo].[Quotas] WHERE [QuotaName] = 'EnterpriseStorage2016.DriveMaps')
                   GO
                   DELETE FROM HostingPlanQuotas WHERE QuotaID IN (SELECT  QuotaID FROM [dbo].[Quotas] WHERE [QuotaName] = 'EnterpriseStorage2016.DiskStorageSpace')
                   GO
                   DELETE FROM HostingPlanQuotas WHERE QuotaID IN (SELECT  QuotaID FROM [dbo].[Quotas] WHERE [QuotaName] = 'EnterpriseStorage2016.Folders')
                   GO
                   DELETE FROM [dbo].[Quotas] WHERE [QuotaName] = 'EnterpriseStorage2016.DriveMaps'
                   GO          
                   DELETE FROM [dbo].[Quotas] WHERE [QuotaName] = 'EnterpriseStorage2016.DiskStorageSpace'
                   GO 
                   DELETE FROM [dbo].[Quotas] WHERE [QuotaName] = 'EnterpriseStorage2016.Folders'
                   GO ");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
