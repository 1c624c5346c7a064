/*
 * Adds a nullable OrgItemId INT column to dbo.IntuneEspOrganizationProfile and fills it from each
 * row's IntuneEspProfile, joined on EspProfileId.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4962, "#17098 Add OrgItemId to IntuneEspOrganizationProfile")]
public class Migration4962 : Migration
{
    /// <summary>
    /// The column script must run before the backfill, which checks for the column again. The
    /// backfill only touches rows still NULL whose profile has a value, so values already set stay
    /// and a rerun updates nothing.
    /// </summary>
    public override void Up()
    {
        Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[IntuneEspOrganizationProfile]') AND type = N'U')
   AND NOT EXISTS (SELECT * FROM sys.columns WHERE [name] = N'OrgItemId' AND [object_id] = OBJECT_ID(N'[dbo].[IntuneEspOrganizationProfile]'))
    ALTER TABLE [dbo].[IntuneEspOrganizationProfile] ADD [OrgItemId] INT NULL;
GO
");

        // Copy the value already stored at the profile level onto the link
        // rows.
        Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.columns WHERE [name] = N'OrgItemId' AND [object_id] = OBJECT_ID(N'[dbo].[IntuneEspOrganizationProfile]'))
    UPDATE op SET op.[OrgItemId] = p.[OrgItemId]
    FROM [dbo].[IntuneEspOrganizationProfile] op
    INNER JOIN [dbo].[IntuneEspProfile] p ON p.[Id] = op.[EspProfileId]
    WHERE op.[OrgItemId] IS NULL AND p.[OrgItemId] IS NOT NULL;
GO
");
    }

    public override void Down()
    {
        throw new NotSupportedException();
    }
}
