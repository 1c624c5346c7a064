/*
 * Redefines GetAzureUtilizationRecordsIdsForPeriod, which picks an organization's classic usage
 * record ids whose window lies inside the UTC billing period and, optionally, that start at or
 * after a minimum. It also caps those records at the earliest usage start found among the
 * organization's plan records. If plan usage begins at time T, a classic record ending after T is
 * dropped. When the organization has no plan records, that minimum is NULL and no cap applies.
 */
namespace TalleRex.EnterpriseServer.Database.Migrations
{
    using FluentMigrator;

    [Migration(2206, "#1545 Azure Plan Consumption report")]
    public class Migration2206 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'TF' AND name = 'GetAzureUtilizationRecordsIdsForPeriod')
DROP FUNCTION GetAzureUtilizationRecordsIdsForPeriod
GO
CREATE FUNCTION [dbo].[GetAzureUtilizationRecordsIdsForPeriod] 
(
	@OrganizationItemId int,
	@BillingPeriodStartDate datetime,
	@BillingPeriodEndDate datetime,
	@BillingPeriodStartTimeUtc datetime,
	@BillingPeriodEndTimeUtc datetime,
	@MinUsageStartTimeUtc datetime = NULL
)
RETURNS 
@Result TABLE (Id bigint)
AS
BEGIN
	DECLARE @MaxUsageTimeUtc datetime
	SELECT @MaxUsageTimeUtc = MIN(UsageStartTimeUtc) FROM AzurePlanUtilizationRecords WHERE OrganizationItemId=@OrganizationItemId 

	INSERT INTO @Result
	SELECT DISTINCT aur.Id
	FROM AzureUtilizationRecords aur
	WHERE aur.OrganizationItemId = @OrganizationItemId
		AND (@MinUsageStartTimeUtc IS NULL OR aur.UsageStartTimeUtc >= @MinUsageStartTimeUtc)
		AND (@MaxUsageTimeUtc IS NULL OR aur.UsageEndTimeUtc <= @MaxUsageTimeUtc)
		AND aur.UsageStartTimeUtc >= @BillingPeriodStartTimeUtc AND aur.UsageEndTimeUtc <= @BillingPeriodEndTimeUtc
	
	RETURN 
END
GO
");
        }

		public override void Down()
		{
		}
	}
}
