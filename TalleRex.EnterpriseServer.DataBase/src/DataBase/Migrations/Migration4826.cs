/*
 * Replaces the SetDevice stored procedure, which records a device heartbeat. It updates or inserts
 * the Device row keyed on Guid plus ItemID. It seeds the organization's WinAgentSettings child
 * rows from the global templates when a row is created or its DeviceType changes. It then updates
 * or inserts the DeviceUsers row for the reporting user under that device's Id, and returns 0.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order, so this one runs before 4827.
    /// </summary>
    [Migration(4826, "Bug 15079: Fix SetDevice WinAgentSettings backfill gate hiding devices from Devices grid")]
    public class Migration4826 : Migration
    {
        public override void Up()
        {
            // A non-first heartbeat for a row already marked Deleted selects -3703 and returns
            // before any write. The backfill copies each global template (ItemId NULL, Type not
            // 99) that has no row with this ItemId pointing to it as ParentId. Example: globals 1
            // and 2 plus a type-99 row 3, and an org holding only a child of 1, gives one inserted
            // row copying 2. @AccountID 0 is stored as NULL, and a NULL @SettingId keeps the
            // stored SettingId.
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

-- Device: match on Guid + ItemID (not just Guid)
IF EXISTS (SELECT * FROM Device WHERE Guid = @DeviceGuid AND ItemID = @ItemID)
BEGIN
	IF @FirstHeartbeat=0 AND EXISTS (SELECT * FROM Device WHERE Guid = @DeviceGuid AND ItemID = @ItemID AND Deleted=1)
	BEGIN
		SELECT -3703;
		RETURN;
	END

	-- Backfill WinAgentSettings parent templates for this org when the incoming heartbeat
	-- reports a DeviceType different from what's stored: DeviceType can drift on an existing
	-- row (see the UPDATE below), and the org may not have a template for the new type yet.
	-- Gated on ""changing"" so this never runs on the hot per-heartbeat path.
	IF EXISTS (SELECT * FROM Device WHERE Guid = @DeviceGuid AND ItemID = @ItemID AND DeviceType <> ISNULL(@DeviceType, 0))
	BEGIN
		INSERT INTO WinAgentSettings (Name, ItemId, ParentId, Type)
		SELECT parents.Name, @ItemId, parents.Id, parents.Type
		FROM (SELECT Id, Name, Type FROM WinAgentSettings WHERE ItemId IS NULL AND Type <> 99) parents
		LEFT JOIN WinAgentSettings settings ON settings.ItemId = @ItemId AND settings.ParentId = parents.Id
		WHERE settings.Id IS NULL
	END

	UPDATE Device
	SET [Name] = @DeviceName,
		[LastHeartbeat] = GETDATE(),
		DeviceType=ISNULL(@DeviceType, 0),
		Deleted = CASE WHEN @FirstHeartbeat=1 THEN 0 ELSE Deleted END,
		SettingId = ISNULL(@SettingId, SettingId)
	WHERE [Guid] = @DeviceGuid AND ItemID = @ItemID
END
ELSE
BEGIN
	-- Backfill WinAgentSettings parent templates for this org UNCONDITIONALLY (no more
	-- ""does org already have a device"" gate, which used to skip this at most once per org
	-- ever and silently drop any device whose (ItemId, DeviceType) template was never seeded).
	-- The LEFT JOIN ... WHERE settings.Id IS NULL already scopes this to exactly the
	-- templates missing for @ItemId, so it's idempotent and cheap, and this branch only runs
	-- on a genuinely new Guid+ItemID device row (rare -- not on every heartbeat).
	INSERT INTO WinAgentSettings (Name, ItemId, ParentId, Type)
	SELECT parents.Name, @ItemId, parents.Id, parents.Type
	FROM (SELECT Id, Name, Type FROM WinAgentSettings WHERE ItemId IS NULL AND Type <> 99) parents
	LEFT JOIN WinAgentSettings settings ON settings.ItemId = @ItemId AND settings.ParentId = parents.Id
	WHERE settings.Id IS NULL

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
SELECT @DeviceId=Id FROM Device WHERE Guid = @DeviceGuid AND ItemID = @ItemID

IF (@AccountID = 0)
	SET @AccountID=NULL;

-- DeviceUsers: match on UserGuid + DeviceId (not just UserGuid)
-- so each org's device record keeps its own user entries
IF EXISTS (SELECT * FROM DeviceUsers WHERE Guid = @UserGuid AND DeviceId = @DeviceId)
	UPDATE DeviceUsers
	SET [Name] = @UserName,
		[AccountID] = @AccountID,
		[LastHeartbeat] = GETDATE()
	WHERE [Guid] = @UserGuid AND DeviceId = @DeviceId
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
");
        }

        /// <summary>
        /// Down is empty, so rolling back leaves the altered SetDevice in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
