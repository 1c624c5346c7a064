/*
 * Migration 26 removes the Ec.ForceSubscriptionsRelationship quota and drops the
 * EcSubscriptionsAzureParams table. Each step runs only if its target exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(26, "Remove Quota and Table")]
    public class Migration0026 : Migration
    {
        public override void Up()
        {
            // The HostingPlanQuotas and PackageQuotas rows are matched by the quota's QuotaID.
            // They are deleted before the quota row, while that lookup can still find it.
            Execute.Sql(
                @"
IF EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'Ec.ForceSubscriptionsRelationship')
BEGIN
	DELETE HostingPlanQuotas WHERE QuotaID IN (SELECT QuotaID FROM Quotas WHERE [QuotaName]=N'Ec.ForceSubscriptionsRelationship')
	DELETE PackageQuotas WHERE QuotaID IN (SELECT QuotaID FROM Quotas WHERE [QuotaName]=N'Ec.ForceSubscriptionsRelationship')
	DELETE [dbo].[Quotas] WHERE [QuotaName]=N'Ec.ForceSubscriptionsRelationship'
END
GO

IF EXISTS (SELECT * FROM sys.tables WHERE name = 'EcSubscriptionsAzureParams')
BEGIN
	DROP TABLE [dbo].[EcSubscriptionsAzureParams]
END
GO
");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
