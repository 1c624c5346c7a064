/*
 * Replaces the device heartbeat procedure and reshapes agent settings so each item has its own
 * copies of the global settings. SetDevice upserts the device by its Guid and the device user by
 * theirs. It returns -3703 for a deleted device on a non-first heartbeat and 0 otherwise. Later
 * batches backfill per-item copies, repoint devices at them, parent unparented copies to the Type
 * 99 row, and register a scheduled task.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3388, "#10547: [Devices] Update Device Profile - Send mass messages to Multiple devices.")]
    public class Migration3388 : Migration
    {

        public override void Up()
        {
            // The backfill cross-joins templates with every item that has a live device and a
            // ServiceItems row. It must run before the repoint UPDATE, which finds each device's
            // copy by ItemID and ParentId. The Type 99 subquery must yield one row: more raises an
            // error, and none leaves ParentId NULL. The task and parameter inserts are skipped
            // when those rows already exist.
            Execute.Sql(@"ALTER PROCEDURE [dbo].[SetDevice]
(
	@UserGuid UNIQUEIDENTIFIER,
	@DeviceGuid UNIQUEIDENTIFIER,
	@DeviceType int,
	@UserName NVARCHAR(MAX),
	@DeviceName NVARCHAR(500),
	@AccountID INT,
	@ItemID INT,
	@Info NVARCHAR(MAX),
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
		[Info] = CASE WHEN @Info IS NULL THEN Info ELSE dbo.NewBigFieldEncrypt(@Info) END,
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
		Info,
		DeviceType,
		SettingId
	)
	VALUES
	(
		@DeviceGuid,
		@DeviceName,
		GETDATE(),
		@ItemID,
		dbo.NewBigFieldEncrypt(@Info),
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

INSERT INTO WinAgentSettings (Name, ItemId, ParentId, Type)
SELECT  parents.Name, items.ItemID, parents.Id, parents.Type
FROM (SELECT Id, Name, Type FROM WinAgentSettings WHERE ItemId IS NULL AND Type <> 99) parents
JOIN (SELECT DISTINCT ItemId FROM Device WHERE Deleted=0) items ON 1=1
JOIN ServiceItems si ON si.ItemID = items.ItemID
LEFT JOIN WinAgentSettings settings  ON settings.ItemId = items.ItemID AND settings.ParentId = parents.Id
WHERE settings.Id IS NULL
GO


UPDATE d
SET d.SettingId = ts.Id
FROM Device d
JOIN WinAgentSettings s ON s.Id = d.SettingId
JOIN WinAgentSettings ts ON ts.ItemId = d.ItemID AND ts.ParentId = s.Id
WHERE s.ItemId IS NULL
GO

UPDATE WinAgentSettings 
SET ParentId = (SELECT ID FROM WinAgentSettings WHERE Type = 99)
WHERE ParentId IS NULL AND ItemId IS NOT NULL
GO


IF NOT EXISTS (SELECT * FROM dbo.ScheduleTasks WHERE TaskID='SCHEDULE_TASK_SEND_ORG_DEVICE_SETTINGS_CHANGED_COMMANDS')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
	VALUES ('SCHEDULE_TASK_SEND_ORG_DEVICE_SETTINGS_CHANGED_COMMANDS', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.SendOrgDeviceSettingsChangedCommandsTask, TalleRex.EnterpriseServer.Code', 0);
END

IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID='SCHEDULE_TASK_SEND_ORG_DEVICE_SETTINGS_CHANGED_COMMANDS')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_SEND_ORG_DEVICE_SETTINGS_CHANGED_COMMANDS', 'SETTING_ID', 'Int', NULL, 2);
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
