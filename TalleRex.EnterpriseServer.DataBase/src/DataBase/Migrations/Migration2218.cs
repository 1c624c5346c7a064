/*
 * Recreates two stored procedures that list an organization item's utilization records not yet
 * tied to an invoice, oldest usage first. Each drops any existing procedure of that name and
 * creates it again. The plan variant reads the AzurePlan tables and also returns Currency and
 * BillingTotal.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(2218, "#1545 Azure Plan Invoices")]
public class Migration2218 : Migration
{
	public override void Up()
	{
		// A record counts as not invoiced when its left-joined accounts-data row is missing or has
		// a NULL EcInvoiceId. @MinUsageStartTimeUtc is an inclusive lower bound on
		// UsageStartTimeUtc; when it is left NULL, as by default, no bound applies. Callers that
		// omit @OrganizationItemId get the default 13.
		Execute.Sql(@"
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
");
	}

	public override void Down()
	{
	}
}
