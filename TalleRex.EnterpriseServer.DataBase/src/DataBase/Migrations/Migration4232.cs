/*
 * Alters the SetDevice procedure, adds thirteen columns to DeviceInfo and recreates three views
 * over devices and agent settings. GO splits the script so that each procedure and view definition
 * begins its own batch. SetDevice upserts a Device by @DeviceGuid, then upserts a DeviceUsers row
 * by @UserGuid that points at that device's Id. DeviceSettingsMapping gives each device its own
 * SettingId, or otherwise its item's settings row of the same Type.
 * WinAgentSettingsValuesExpandedDecrypted flattens five setting keys into typed columns, and
 * DeviceInfoView appends Info to each device row.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4232, "#1880: Devices table refactoring - 2")]
    public class Migration4232 : Migration
    {
        public override void Up()
        {
            // The DeviceInfo columns are added only when AgentVersion is missing, so a table that
            // has AgentVersion but lacks another of these columns stays unchanged. The NOT NULL
            // bit columns carry DEFAULT (0) so that existing rows can take them. In the settings
            // view, each value uses Value when AllowUserControl is 1 and ParentValue otherwise.
            // For example, with AllowUserControl 0, Value '5' and ParentValue '10',
            // NumberOfDaysBeforeOrphaned comes out as 10. SLAForNumberOfDays reads only the parent
            // JSON and defaults to 30. The inner joins drop any settings row that lacks one of the
            // five keys.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[SetDevice]
(
	@UserGuid UNIQUEIDENTIFIER,
	@DeviceGuid UNIQUEIDENTIFIER,
	@DeviceType int,
	@UserName NVARCHAR(MAX),
	@DeviceName NVARCHAR(500),
	@AccountID INT,
	@ItemID INT,
	@FirstHeartbeat bit,
	@SettingId INT
)
AS


EXEC OpenCYNEDEXKey

IF EXISTS (SELECT * FROM Device WHERE Guid = @DeviceGuid)
BEGIN
	IF @FirstHeartbeat=0 AND EXISTS(SELECT * FROM Device WHERE Guid = @DeviceGuid AND Deleted=1)
	BEGIN
		SELECT -3703;
		RETURN;
	END
	UPDATE Device
	SET [Name] = @DeviceName,	
		[LastHeartbeat] = GETDATE(),
		ItemID = isnull(@ItemID, ItemID),
		DeviceType=ISNULL(@DeviceType, 0),
		Deleted = CASE WHEN @FirstHeartbeat=1 THEN 0 ELSE Deleted END,
		SettingId = ISNULL(@SettingId, SettingId)
	WHERE [Guid] = @DeviceGuid
END
ELSE
BEGIN
	IF NOT EXISTS (SELECT Id FROM Device WHERE ItemId = @ItemId AND Deleted=0)
	BEGIN
		INSERT INTO WinAgentSettings (Name, ItemId, ParentId, Type)
		SELECT  parents.Name, @ItemId, parents.Id, parents.Type
		FROM (SELECT Id, Name, Type FROM WinAgentSettings WHERE ItemId IS NULL AND Type <> 99) parents
		LEFT JOIN WinAgentSettings settings  ON settings.ItemId = @ItemId AND settings.ParentId = parents.Id
		WHERE settings.Id IS NULL
	END

	INSERT INTO Device
	(
		[Guid],
		Name,
		LastHeartbeat,
		ItemID,
		DeviceType,
		SettingId
	)
	VALUES
	(
		@DeviceGuid,
		@DeviceName,
		GETDATE(),
		@ItemID,
		ISNULL(@DeviceType, 0),
		@SettingId
	);
END
	
DECLARE @DeviceId INT 
SELECT @DeviceId=Id FROM Device WHERE Guid = @DeviceGuid
IF (@AccountID = 0)
	SET @AccountID=NULL;

IF EXISTS (SELECT * FROM DeviceUsers WHERE Guid = @UserGuid)
	UPDATE DeviceUsers
	SET [Name] = @UserName,
		[AccountID] = @AccountID,		
		[LastHeartbeat] = GETDATE(),
		[DeviceId] = @DeviceId
	WHERE [Guid] = @UserGuid
ELSE
	INSERT INTO DeviceUsers
	(
		[Guid],
		Name,
		AccountID,
		LastHeartbeat,
		DeviceId
	)
	VALUES
	(
		@UserGuid,
		@UserName,
		@AccountID,
		GETDATE(),
		@DeviceId
	)


EXEC CloseCYNEDEXKey
SELECT 0;
GO

IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'AgentVersion' AND Object_ID = Object_ID(N'dbo.DeviceInfo'))
BEGIN
	ALTER TABLE [dbo].[DeviceInfo] ADD AgentVersion nvarchar(64) NULL;
	ALTER TABLE [dbo].[DeviceInfo] ADD LowestDiskFreeSpace int NULL;
	ALTER TABLE [dbo].[DeviceInfo] ADD IsFirewallOptimal bit NOT NULL DEFAULT (0);
	ALTER TABLE [dbo].[DeviceInfo] ADD IsAntivirusOptimal bit NOT NULL DEFAULT (0);
	ALTER TABLE [dbo].[DeviceInfo] ADD IsOperationSystemMeetSla bit NOT NULL DEFAULT (0);
	ALTER TABLE [dbo].[DeviceInfo] ADD CriticalUpdatesEarliestDate datetime NULL;
	ALTER TABLE [dbo].[DeviceInfo] ADD HasOptionalUpdate bit NULL;
	ALTER TABLE [dbo].[DeviceInfo] ADD AzureAdJoined bit NOT NULL DEFAULT (0);
	ALTER TABLE [dbo].[DeviceInfo] ADD ExternalIp nvarchar(128) NULL;
	ALTER TABLE [dbo].[DeviceInfo] ADD ExternalIpV6 nvarchar(128) NULL;
	ALTER TABLE [dbo].[DeviceInfo] ADD OsCaption nvarchar(128) NULL;
	ALTER TABLE [dbo].[DeviceInfo] ADD OsBuildNumber nvarchar(128) NULL;
	ALTER TABLE [dbo].[DeviceInfo] ADD ScreenConnectId nvarchar(128) NULL;
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'DeviceSettingsMapping')
	DROP VIEW DeviceSettingsMapping
GO
CREATE VIEW dbo.DeviceSettingsMapping
AS
	SELECT Device.ID, Device.Guid, ISNULL(Device.SettingId, WinAgentSettings.Id) as SettingId
	FROM Device
	JOIN WinAgentSettings ON WinAgentSettings.ItemId = Device.ItemID AND WinAgentSettings.Type = Device.DeviceType
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'WinAgentSettingsValuesExpandedDecrypted')
	DROP VIEW WinAgentSettingsValuesExpandedDecrypted
GO
CREATE VIEW dbo.WinAgentSettingsValuesExpandedDecrypted
AS
SELECT
	s.Id as SettingId,
	CAST(CASE WHEN (CASE WHEN vScIntegration.AllowUserControl =1 THEN vScIntegration.Value ELSE vScIntegration.ParentValue END) = 'true' THEN 1 ELSE 0 END as bit) as ScreenConnectIntegration,
	CAST(ISNULL((CASE WHEN vDaysOrphaned.AllowUserControl =1 THEN vDaysOrphaned.Value ELSE vDaysOrphaned.ParentValue END), '0') as int) as NumberOfDaysBeforeOrphaned,
	CAST(ISNULL((CASE WHEN vLowSpaceAlert.AllowUserControl =1 THEN vLowSpaceAlert.Value ELSE vLowSpaceAlert.ParentValue END), '20') as int) as LowSpaceAlert,
	CAST(ISNULL(JSON_VALUE(ISNULL(vWindowsPatchManagement.ParentValue, '{SLAForNumberOfDays: 30}'), '$.SLAForNumberOfDays'), '30') as int) as SLAForNumberOfDays,
	CAST(CASE WHEN JSON_VALUE(ISNULL((CASE WHEN vWindowsUpdateSettings.AllowUserControl =1 THEN vWindowsUpdateSettings.Value ELSE vWindowsUpdateSettings.ParentValue END), '{}'), '$.CheckOSVersion')  = 'true' THEN 1 ELSE 0 END as bit) as CheckOSVersion
FROM WinAgentSettings s
JOIN (SELECT * FROM WinAgentSettingsValuesFullDecrypted os WHERE os.KeyName='ScreenConnect Integration') as vScIntegration ON vScIntegration.SettingId=s.Id 
JOIN (SELECT * FROM WinAgentSettingsValuesFullDecrypted os WHERE os.KeyName='Number of Days before Orphaned') as vDaysOrphaned ON vDaysOrphaned.SettingId=s.Id 
JOIN (SELECT * FROM WinAgentSettingsValuesFullDecrypted os WHERE os.KeyName='Low Space Alert') as vLowSpaceAlert ON vLowSpaceAlert.SettingId=s.Id 
JOIN (SELECT * FROM WinAgentSettingsValuesFullDecrypted os WHERE os.KeyName='WindowsPatchManagement') as vWindowsPatchManagement ON vWindowsPatchManagement.SettingId=s.Id 
JOIN (SELECT * FROM WinAgentSettingsValuesFullDecrypted os WHERE os.KeyName='WindowsUpdateSettings') as vWindowsUpdateSettings ON vWindowsUpdateSettings.SettingId=s.Id 
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'DeviceInfoView')
	DROP VIEW DeviceInfoView
GO
CREATE VIEW dbo.DeviceInfoView
AS
	SELECT D.*, DI.Info
	FROM Device D with (NOLOCK)
	LEFT JOIN DeviceInfo DI with (NOLOCK) ON DI.Id = D.ID
GO
");
        }

        /// <summary>
        /// Down makes no changes, so rolling back leaves the altered procedure, the added columns
        /// and the views in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
