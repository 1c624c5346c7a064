/*
 * Replaces two stored procedures that list an organization's usage records not yet invoiced. One
 * reads the plain usage table and the other reads the plan usage table, whose result also carries
 * currency and billing total. Each procedure is dropped if present and then created anew, so the
 * script can run again.
 */
using System;
using FluentMigrator;
namespace TalleRex.EnterpriseServer.Database.Migrations
{
	/// <summary>
	/// FluentMigrator runs migrations in version order and records each applied version, so this
	/// runs once per database.
	/// </summary>
	[Migration(2218,"#1545 Azure Plan Invoices")]
	public class Migration2218 : Migration
	{
		public override void Up()
		{
		    // A record counts as not invoiced when the left join finds no accounts-data row, or
		    // finds one whose EcInvoiceId is null. A null @MinUsageStartTimeUtc turns the date
		    // filter off; otherwise only records starting at or after it are kept, sorted oldest
		    // first.
		    Execute.Sql(
                @"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAzureUtilizationRecordsNotInvoiced')
DROP PROCEDURE GetAzureUtilizationRecordsNotInvoiced
GO
CREATE PROCEDURE [dbo].[GetAzureUtilizationRecordsNotInvoiced]
(
	@OrganizationItemId int = 13,
	@MinUsageStartTimeUtc datetime = NULL
)
AS
	SELECT aur.[Id]
		,aur.[OrganizationItemId]
		,aur.[UsageStartTimeUtc]
		,aur.[UsageEndTimeUtc]
		,aur.[OriginTimeOffset]
		,aur.[ResourceId]
		,aur.[ResourceName]
		,aur.[ResourceCategory]
		,aur.[ResourceSubcategory]
		,aur.[Quantity]
		,aur.[Unit]
		,aur.[ResourceUri]
		,aur.[Location]
		,aur.[PartNumber]
		,aur.[OrderNumber]
		,aur.[AttributesObjectType]
		
		
	FROM AzureUtilizationRecords aur
		LEFT OUTER JOIN AzureUtilizationRecordAccountsData aurad on aur.Id=aurad.UtilizationRecordId
		
	WHERE aur.OrganizationItemId = @OrganizationItemId
		AND (aurad.EcInvoiceId IS NULL)
		AND (@MinUsageStartTimeUtc IS NULL OR aur.[UsageStartTimeUtc] >= @MinUsageStartTimeUtc)
	ORDER BY aur.[UsageStartTimeUtc]
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAzurePlanUtilizationRecordsNotInvoiced')
DROP PROCEDURE GetAzurePlanUtilizationRecordsNotInvoiced
GO
CREATE PROCEDURE [dbo].[GetAzurePlanUtilizationRecordsNotInvoiced]
(
	@OrganizationItemId int = 13,
	@MinUsageStartTimeUtc datetime = NULL
)
AS
	SELECT aur.[Id]
		,aur.[OrganizationItemId]
		,aur.[UsageStartTimeUtc]
		,aur.[UsageEndTimeUtc]
		,aur.[OriginTimeOffset]
		,aur.[ResourceId]
		,aur.[ResourceName]
		,aur.[ResourceCategory]
		,aur.[ResourceSubcategory]
		,aur.[Quantity]
		,aur.[Unit]
		,aur.[ResourceUri]
		,aur.[Location]
		,aur.[PartNumber]
		,aur.[OrderNumber]
		,aur.[AttributesObjectType]
		,aur.Currency
		,aur.BillingTotal
	FROM AzurePlanUtilizationRecords aur
		LEFT OUTER JOIN AzurePlanUtilizationRecordAccountsData aurad on aur.Id=aurad.UtilizationRecordId
	WHERE aur.OrganizationItemId = @OrganizationItemId
		AND (aurad.EcInvoiceId IS NULL)
		AND (@MinUsageStartTimeUtc IS NULL OR aur.[UsageStartTimeUtc] >= @MinUsageStartTimeUtc)
	ORDER BY aur.[UsageStartTimeUtc]
GO
"
            );
        }

        /// <summary>
        /// Down throws, so this version cannot be rolled back.
        /// </summary>
        public override void Down()
		{
			throw new NotSupportedException();
		}
	}
}
