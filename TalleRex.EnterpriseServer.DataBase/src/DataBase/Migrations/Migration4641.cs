/*
 * Adds a DefaultValue column to Quotas and, when no 'Documentation' resource group exists, creates
 * that group, six quotas under it and the matching rows for every hosting plan. New IDs and orders
 * are one past the current maximum, and the quota list lives in a table variable whose RowNum
 * offsets them. Steps 2 to 7 all sit inside one IF block, so once the group exists a rerun adds
 * nothing beyond the column check.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4641, "12039: Add new documentation quotas, add defaultValue column")]
    public class Migration4641 : Migration
    {
        public override void Up()
        {
            // Step 1 ends with GO so the new column exists before the next batch is compiled,
            // because referencing DefaultValue in the same batch as the ALTER would fail. Example:
            // with MAX(QuotaID) 120 and MAX(QuotaOrder) 40, RowNum 0 to 5 gives quota IDs 121 to
            // 126 and orders 41 to 46, while an empty table starts IDs at 1 through ISNULL. Quotas
            // whose name already exists are skipped. Each plan gets QuotaValue 1 per quota and a
            // resource row with both Calculate flags set, unless such rows are already present.
            Execute.Sql("\r\n-- 1. Add column if it does not exist\r\nIF COL_LENGTH('Quotas', 'DefaultValue') IS NULL\r\nBEGIN\r\n    ALTER TABLE [Quotas] ADD DefaultValue INT;\r\nEND\r\nGO\r\n\r\n-- 2. Create Resource Group (only if 'Documentation' does not already exist)\r\nIF NOT EXISTS (SELECT 1 FROM [ResourceGroups] WHERE [GroupName] = 'Documentation')\r\nBEGIN\r\n\r\nDECLARE @NextResourceGroupId INT =\r\n(\r\n    SELECT ISNULL(MAX(GroupID), 0) + 1\r\n    FROM [ResourceGroups]\r\n);\r\n\r\nINSERT INTO [ResourceGroups]\r\nVALUES (@NextResourceGroupId, 'Documentation', 3, NULL, 1);\r\n\r\n-- 3. Prepare quota base values\r\nDECLARE @NextQuotaId INT =\r\n(\r\n    SELECT ISNULL(MAX(QuotaID), 0) + 1\r\n    FROM [Quotas]\r\n);\r\n\r\nDECLARE @NextQuotaOrder INT =\r\n(\r\n    SELECT ISNULL(MAX(QuotaOrder), 0) + 1\r\n    FROM [Quotas]\r\n);\r\n\r\n-- 4. Define quotas to insert\r\nDECLARE @Quotas TABLE\r\n(\r\n    RowNum INT IDENTITY(0,1),\r\n    QuotaKey NVARCHAR(100),\r\n    QuotaDescription NVARCHAR(255)\r\n);\r\n\r\nINSERT INTO @Quotas (QuotaKey, QuotaDescription)\r\nVALUES\r\n('Documentation.Assets',       'Assets page from Documentation section'),\r\n('Documentation.Documents',    'Documents page from Documentation section'),\r\n('Documentation.Notes',        'Notes page from Documentation section'),\r\n('Documentation.Photos',       'Photos page from Documentation section'),\r\n('Documentation.Passwords',    'Passwords page from Documentation section'),\r\n('Documentation.Certificates', 'Certificates page from Documentation section');\r\n\r\n-- 5. Insert quotas (only those that don't already exist)\r\nINSERT INTO [Quotas]\r\n           ([QuotaID]\r\n           ,[GroupID]\r\n           ,[QuotaOrder]\r\n           ,[QuotaName]\r\n           ,[QuotaDescription]\r\n           ,[QuotaTypeID]\r\n           ,[ServiceQuota]\r\n           ,[ItemTypeID]\r\n           ,[HideQuota]\r\n           ,[Editor]\r\n           ,[DefaultValue])\r\nSELECT\r\n    @NextQuotaId + q.RowNum,\r\n    @NextResourceGroupId,\r\n    @NextQuotaOrder + q.RowNum,\r\n    q.QuotaKey,\r\n    q.QuotaDescription,\r\n    1,\r\n    0,\r\n    NULL,\r\n    0,\r\n    NULL,\r\n    1\r\nFROM @Quotas q\r\nWHERE NOT EXISTS (SELECT 1 FROM [Quotas] WHERE [QuotaName] = q.QuotaKey);\r\n\r\n-- 6. Insert HostingPlanQuotas for all plans (only where not already present)\r\nINSERT INTO [HostingPlanQuotas] (PlanID, QuotaID, QuotaValue)\r\nSELECT\r\n    hp.PlanID,\r\n    qid.QuotaID,\r\n    1\r\nFROM HostingPlans hp\r\nCROSS JOIN\r\n(\r\n    SELECT @NextQuotaId + RowNum AS QuotaID\r\n    FROM @Quotas\r\n) qid\r\nWHERE NOT EXISTS (\r\n    SELECT 1 FROM [HostingPlanQuotas] hpq\r\n    WHERE hpq.PlanID = hp.PlanID AND hpq.QuotaID = qid.QuotaID\r\n);\r\n\r\n-- 7. Insert HostingPlanResources for all plans (only where not already present)\r\nINSERT INTO [HostingPlanResources]\r\n           ([PlanID]\r\n           ,[GroupID]\r\n           ,[CalculateDiskSpace]\r\n           ,[CalculateBandwidth])\r\nSELECT PlanID, @NextResourceGroupId, 1, 1\r\nFROM HostingPlans\r\nWHERE NOT EXISTS (\r\n    SELECT 1 FROM [HostingPlanResources] hpr\r\n    WHERE hpr.PlanID = HostingPlans.PlanID AND hpr.GroupID = @NextResourceGroupId\r\n);\r\n\r\nEND -- IF NOT EXISTS Documentation group\r\n");
        }

        public override void Down()
        {
        }
    }
}
