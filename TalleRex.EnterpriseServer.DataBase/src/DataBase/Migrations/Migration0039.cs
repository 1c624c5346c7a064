/*
 * Sets QuotaTypeID to 4 for six named Azure quotas in group 50 that currently have type 2.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(39, "Change type of Azure Billing Quotas")]
    public class Migration0039 : Migration
    {
        public override void Up()
        {
            // Rows already at type 4 fail the QuotaTypeID = 2 filter, so a rerun changes nothing.
            this.Execute.Sql(
                @"
UPDATE Quotas SET QuotaTypeID = 4 
WHERE GroupID=50 AND QuotaTypeID = 2
	AND QuotaName in (
		'Mos.AzureMarginPercent', 
		'Mos.AzureBudgetWarningPercentage', 
		'Mos.AzureBudgetSuspensionPercentage', 
		'Mos.AzureMaxSystemwideSpend', 
		'Mos.AzureCreditLimit', 
		'Mos.AzureCreditInterval')
GO
                ");
        }

        public override void Down()
        {
            // The previous type is not restored on rollback.
            throw new NotSupportedException();
        }
    }
}
