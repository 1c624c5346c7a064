/*
 * Creates DeviceAutoDeepDiveState, one row per device holding the pending band, the last automatic
 * collection and the last decision. It also seeds the default automatic deep-dive policy into
 * dbo.UserSettings. The two steps are separate guarded statements, so a rerun can skip either one
 * without affecting the other.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4910, "#15468 Add DeviceAutoDeepDiveState and seed the auto deep-dive policy")]
    public class Migration4910 : Migration
    {
        public override void Up()
        {
            // DeviceId is both the primary key and a foreign key to Device, so a device has at
            // most one state row, and deleting the device deletes that row. The settings seed
            // checks only whether any row exists for the policy name. If even one property row is
            // present, none of the ten defaults is inserted. All values are stored as text, for
            // example N'20' for HysteresisMinutes and N'false' for Enabled.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[DeviceAutoDeepDiveState]') AND type = N'U')
BEGIN
    CREATE TABLE [dbo].[DeviceAutoDeepDiveState]
    (
        [DeviceId] INT NOT NULL,
        -- The band the device is currently sitting in while hysteresis runs, and since when.
        -- Cleared when it recovers, which is what makes a one-recompute dip cost nothing.
        [PendingBand] TINYINT NULL,
        [PendingSinceUtc] DATETIME NULL,
        -- When an automatic collection was last taken for this device. The cooldown reads this.
        [LastFiredUtc] DATETIME NULL,
        [LastFiredBand] TINYINT NULL,
        -- Why it last fired, kept for the panel and for anyone asking why a bundle appeared.
        [LastFiredReason] NVARCHAR(1000) NULL,
        -- The last decision and its reason, including the ones that did NOT collect. A trigger
        -- that silently declines is impossible to support.
        [LastDecision] TINYINT NULL,
        [LastDecisionUtc] DATETIME NULL,
        [LastDecisionReason] NVARCHAR(1000) NULL,
        CONSTRAINT [PK_DeviceAutoDeepDiveState] PRIMARY KEY CLUSTERED ([DeviceId] ASC),
        CONSTRAINT [FK_DeviceAutoDeepDiveState_Device] FOREIGN KEY ([DeviceId])
            REFERENCES [dbo].[Device] ([ID]) ON DELETE CASCADE
    )
END
GO
");
            // Policy parameters are rows in dbo.UserSettings with UserID = 1 and SettingsName = the
            // policy key. The policy is seeded switched off (Enabled = false).
            Execute.Sql(@"
DECLARE @settings NVARCHAR(64) = N'SettingsDeviceAutoDeepDivePolicy';

IF NOT EXISTS (SELECT * FROM dbo.UserSettings WHERE UserID = 1 AND SettingsName = @settings)
BEGIN
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES
        (1, @settings, N'Enabled', N'false'),
        (1, @settings, N'OnCaution', N'false'),
        (1, @settings, N'OnDegraded', N'true'),
        (1, @settings, N'OnCritical', N'true'),
        (1, @settings, N'HysteresisMinutes', N'20'),
        (1, @settings, N'CooldownHours', N'24'),
        (1, @settings, N'MaxPerHourPerOrganization', N'20'),
        (1, @settings, N'MaxPerHourPlatform', N'100'),
        (1, @settings, N'MaxConcurrentPerOrganization', N'5'),
        (1, @settings, N'ReuseBundleHours', N'6');
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
