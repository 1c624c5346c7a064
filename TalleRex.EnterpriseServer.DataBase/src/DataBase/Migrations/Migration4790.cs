/*
 * Widens AzureDefenderRecommendation.SubCategory to NVARCHAR(256) and narrows it back to
 * NVARCHAR(32) on rollback. Both steps first look the column up in sys.columns and do nothing when
 * it is absent.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4790, "Widen AzureDefenderRecommendation.SubCategory from nvarchar(32) to nvarchar(256). The Azure Defender Recommendations sync failed with 'String or binary data would be truncated ... column SubCategory' (e.g. value 'Internet-facing assets / attack surface reduction') because Defender subcategory text exceeds 32 chars. Entity StringLength updated to match.")]
    public class Migration4790 : Migration
    {
        public override void Up()
        {
            // NULL is stated explicitly because ALTER COLUMN applies the nullability written in
            // the statement. Leaving it out could make the column NOT NULL, depending on session
            // settings.
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.columns WHERE [object_id] = OBJECT_ID('dbo.AzureDefenderRecommendation') AND [name] = N'SubCategory')
    ALTER TABLE [dbo].[AzureDefenderRecommendation] ALTER COLUMN [SubCategory] NVARCHAR(256) NULL;
GO");
        }

        public override void Down()
        {
            // Narrowing fails with a truncation error if any stored SubCategory is longer than 32
            // characters. For example, a single 45-character value blocks the rollback until that
            // row is shortened or removed.
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.columns WHERE [object_id] = OBJECT_ID('dbo.AzureDefenderRecommendation') AND [name] = N'SubCategory')
    ALTER TABLE [dbo].[AzureDefenderRecommendation] ALTER COLUMN [SubCategory] NVARCHAR(32) NULL;
GO");
        }
    }
}
