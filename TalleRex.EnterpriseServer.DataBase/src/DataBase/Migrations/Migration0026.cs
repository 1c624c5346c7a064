/*
 * Removes the Ec.ForceSubscriptionsRelationship quota and drops the EcSubscriptionsAzureParams
 * table, each only if it still exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(26, "Remove Quota and Table")]
    public class Migration0026 : Migration
    {
        public override void Up()
        {
            // Rows in HostingPlanQuotas and PackageQuotas that refer to the quota are deleted
            // before the Quotas row itself, so no plan or package keeps a QuotaID that no longer
            // exists.
            Execute.Sql(@"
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
        }
    }
}
