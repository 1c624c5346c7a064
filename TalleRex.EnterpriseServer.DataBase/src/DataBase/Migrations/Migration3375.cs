/*
 * Migration 3375 seeds two 'EMSCompliancePolicy' properties for user ID 1, each set to 'True' only
 * if no row with that user, settings name and property name exists, so existing values are kept.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3375, "#10564: Add Checks and Ticket Creation To ConnectWise Integration Sync Scheduled Task.")]
    public class Migration3375 : Migration
    {
        public override void Up()
        {
            // Each property has its own existence check, so one already present doesn't stop the
            // other from being inserted.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE UserID = 1 AND SettingsName = 'EMSCompliancePolicy' AND PropertyName = 'BaselineBlockLegacyAuthenticationEnabled')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
    VALUES (1, 'EMSCompliancePolicy', 'BaselineBlockLegacyAuthenticationEnabled', 'True')
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE UserID = 1 AND SettingsName = 'EMSCompliancePolicy' AND PropertyName = 'BaselineSpamFilteringEnabled')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
    VALUES (1, 'EMSCompliancePolicy', 'BaselineSpamFilteringEnabled', 'True')
END
GO");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
