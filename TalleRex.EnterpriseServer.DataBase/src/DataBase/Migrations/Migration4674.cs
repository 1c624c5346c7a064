/*
 * Reworks device uniqueness so that one device GUID can hold one row per organisation item, then
 * redefines the procedures that write devices to match. Up runs three SQL scripts in order. The
 * first replaces single-column unique keys with composite ones. The second and third redefine
 * SetDevice and SetDeviceApiKey, whose (Guid, ItemID) lookups depend on the composite key to find
 * at most one row. Every schema step first checks sys.indexes or sys.key_constraints, so a rerun
 * skips work that is already done.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Cross-organisation device support:
    ///  - Device table: replace UNIQUE(Guid) with UNIQUE(Guid, ItemID) so the same GUID
    ///    can exist as a separate device record for each organisation that has imported it.
    ///  - DeviceInfo: same change (same GUID spans multiple DeviceInfo rows).
    ///  - DeviceActiveUsers / DeviceActiveUsersHistory: replace UNIQUE(DeviceGuid) with
    ///    a plain index.
    ///  - SetDevice: DeviceUsers lookup now keyed on (UserGuid, DeviceId) instead of UserGuid
    ///    only, so each org's device keeps its own DeviceUsers rows.
    ///  - SetDeviceApiKey: take optional @ItemID; when supplied, clears stale keys by GUID
    ///    then sets the key on the specific org's record only.
    /// </summary>
    [Migration(4674, "Cross-Org Device Support: UNIQUE(Guid) -> UNIQUE(Guid, ItemID), update SetDevice and SetDeviceApiKey procs")]
    public class Migration4674 : Migration
    {
        /// <summary>
        /// The procedures defined after the schema script expect the composite keys to exist,
        /// because SetDevice inserts a second row for a known GUID when it arrives under a new
        /// ItemID.
        /// </summary>
        public override void Up()
        {
            // Each GO ends a batch, and each batch changes one index or constraint. UQ_Device_Guid
            // is removed with DROP CONSTRAINT when sys.key_constraints lists it, and with DROP
            // INDEX otherwise. IDX_Device_Guid and IDX_DeviceUsers_Guid are dropped and then
            // recreated under the same name, so afterwards each one is a plain non-unique index,
            // whatever form it had before. Adding UQ_Device_Guid_ItemID or
            // UQ_DeviceUsers_Guid_DeviceId fails if existing rows already repeat a pair. The NOT
            // EXISTS checks look in sys.indexes because a UNIQUE constraint is backed by an index
            // of the same name.
            Execute.Sql(@"
-- Drop existing unique constraint on Device.Guid (may be constraint or index)
IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'UQ_Device_Guid' AND object_id = OBJECT_ID('Device'))
BEGIN
    IF EXISTS (SELECT * FROM sys.key_constraints WHERE name = 'UQ_Device_Guid')
        ALTER TABLE [dbo].[Device] DROP CONSTRAINT UQ_Device_Guid;
    ELSE
        DROP INDEX UQ_Device_Guid ON [dbo].[Device];
END
GO

-- Drop existing non-unique GUID index
IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'IDX_Device_Guid' AND object_id = OBJECT_ID('Device'))
    DROP INDEX IDX_Device_Guid ON [dbo].[Device];
GO

-- New composite unique: one device record per GUID per org
IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'UQ_Device_Guid_ItemID' AND object_id = OBJECT_ID('Device'))
    ALTER TABLE [dbo].[Device] ADD CONSTRAINT UQ_Device_Guid_ItemID UNIQUE(Guid, ItemID);
GO

-- Non-unique index for GUID-only lookups (backward compat)
IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IDX_Device_Guid' AND object_id = OBJECT_ID('Device'))
    CREATE INDEX IDX_Device_Guid ON Device (Guid ASC);
GO

-- DeviceInfo: drop UNIQUE(Guid) — same GUID now spans multiple Device/DeviceInfo rows
IF EXISTS (SELECT * FROM sys.key_constraints WHERE name = 'UC_DeviceInfo_Guid' AND parent_object_id = OBJECT_ID('DeviceInfo'))
    ALTER TABLE [dbo].[DeviceInfo] DROP CONSTRAINT UC_DeviceInfo_Guid;
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IDX_DeviceInfo_Guid' AND object_id = OBJECT_ID('DeviceInfo'))
    CREATE INDEX IDX_DeviceInfo_Guid ON DeviceInfo (Guid ASC);
GO

-- DeviceActiveUsers: drop UNIQUE(DeviceGuid) — same GUID now spans multiple rows
IF EXISTS (SELECT * FROM sys.key_constraints WHERE name = 'UC_DeviceActiveUsers_DeviceGuid' AND parent_object_id = OBJECT_ID('DeviceActiveUsers'))
    ALTER TABLE [dbo].[DeviceActiveUsers] DROP CONSTRAINT UC_DeviceActiveUsers_DeviceGuid;
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IDX_DeviceActiveUsers_DeviceGuid' AND object_id = OBJECT_ID('DeviceActiveUsers'))
    CREATE INDEX IDX_DeviceActiveUsers_DeviceGuid ON DeviceActiveUsers (DeviceGuid ASC);
GO

-- DeviceActiveUsersHistory: drop UNIQUE(Guid) — same GUID now spans multiple rows
IF EXISTS (SELECT * FROM sys.key_constraints WHERE name = 'UC_DeviceActiveUsersHistory_Guid' AND parent_object_id = OBJECT_ID('DeviceActiveUsersHistory'))
    ALTER TABLE [dbo].[DeviceActiveUsersHistory] DROP CONSTRAINT UC_DeviceActiveUsersHistory_Guid;
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IDX_DeviceActiveUsersHistory_DeviceGuid' AND object_id = OBJECT_ID('DeviceActiveUsersHistory'))
    CREATE INDEX IDX_DeviceActiveUsersHistory_DeviceGuid ON DeviceActiveUsersHistory (DeviceGuid ASC);
GO

-- Drop unique constraint UQ_DeviceUsers_Guid — same user GUID now spans multiple DeviceUsers rows (one per org's device)
IF EXISTS (SELECT * FROM sys.key_constraints WHERE name = 'UQ_DeviceUsers_Guid' AND parent_object_id = OBJECT_ID('DeviceUsers'))
    ALTER TABLE [dbo].[DeviceUsers] DROP CONSTRAINT UQ_DeviceUsers_Guid;
GO

-- Drop unique index IDX_DeviceUsers_Guid
IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'IDX_DeviceUsers_Guid' AND object_id = OBJECT_ID('DeviceUsers'))
    DROP INDEX IDX_DeviceUsers_Guid ON [dbo].[DeviceUsers];
GO

-- New composite unique: one user entry per user GUID per device
IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'UQ_DeviceUsers_Guid_DeviceId' AND object_id = OBJECT_ID('DeviceUsers'))
    ALTER TABLE [dbo].[DeviceUsers] ADD CONSTRAINT UQ_DeviceUsers_Guid_DeviceId UNIQUE(Guid, DeviceId);
GO

-- Non-unique index for Guid-only lookups (backward compat)
IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IDX_DeviceUsers_Guid' AND object_id = OBJECT_ID('DeviceUsers'))
    CREATE INDEX IDX_DeviceUsers_Guid ON DeviceUsers (Guid ASC);
GO
");

            // SetDevice upserts the Device row keyed on (@DeviceGuid, @ItemID), then the
            // DeviceUsers row keyed on (@UserGuid, that row's Id), and returns SELECT 0. For a
            // deleted row it returns -3703 unless @FirstHeartbeat is 1, which clears Deleted
            // instead. A null @SettingId keeps the stored value, a null @DeviceType becomes 0, and
            // an @AccountID of 0 is stored as NULL. When the item has no non-deleted device yet,
            // the item first receives a copy of each global WinAgentSettings row (ItemId NULL,
            // Type not 99) that it lacks. Example: GUID G is known under item 5; a call with item
            // 7 inserts a second Device row and its own DeviceUsers row.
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

            // With @ItemID, every row for the GUID is cleared first, and only then does the (Guid,
            // ItemID) row receive the key through dbo.NewFieldEncrypt. Swapping the two updates
            // would wipe the key just written. If no row matches that pair, no row for the GUID
            // keeps a key. Without @ItemID, every row that shares the GUID receives the key.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'SetDeviceApiKey')
DROP PROCEDURE SetDeviceApiKey
GO
CREATE PROCEDURE [dbo].[SetDeviceApiKey]
(
	@Guid UNIQUEIDENTIFIER,
	@ApiKey NVARCHAR(MAX),
	@ItemID INT = NULL
)
AS
	EXEC OpenCYNEDEXKey

	IF @ItemID IS NOT NULL
	BEGIN
		-- Cross-org aware: clear all API keys for this GUID, set on specific org's record
		UPDATE Device SET [ApiKey] = NULL WHERE [Guid] = @Guid AND [ApiKey] IS NOT NULL
		UPDATE Device SET [ApiKey] = dbo.NewFieldEncrypt(@ApiKey) WHERE [Guid] = @Guid AND ItemID = @ItemID
	END
	ELSE
	BEGIN
		-- Backward compatible: set API key on all records matching GUID
		UPDATE Device SET [ApiKey] = dbo.NewFieldEncrypt(@ApiKey) WHERE [Guid] = @Guid
	END

	EXEC CloseCYNEDEXKey
GO
");
        }

        /// <summary>
        /// Down does nothing, so rolling back past this migration leaves the composite keys and the
        /// new procedure bodies in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
