/*
 * Replaces the SetDevice stored procedure, which records a heartbeat from a device and from the
 * user reported on it. The procedure opens the CYNEDEX key so Info can be encrypted, then upserts
 * the Device row by its guid and reads back its numeric Id. It then upserts the DeviceUsers row
 * pointing at that Id, closes the key and returns 0. It returns -3703 without changing anything
 * when a deleted device reports without the first-heartbeat flag.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2184, "#1516 Iot: errors - fixed")]
    public class Migration2184 : Migration
    {
        public override void Up()
        {
            // The drop and the create sit in separate GO batches because CREATE PROCEDURE must
            // start its own batch. An AccountID of 0 is stored as NULL, and a first heartbeat
            // clears the Deleted flag on an existing device.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'SetDevice')
DROP PROCEDURE SetDevice
GO
CREATE PROCEDURE [dbo].[SetDevice]
(
	@UserGuid UNIQUEIDENTIFIER,
	@DeviceGuid UNIQUEIDENTIFIER,
	@DeviceType int,
	@UserName NVARCHAR(MAX),
	@DeviceName NVARCHAR(500),
	@AccountID INT,
	@ItemID INT,
	@Info NVARCHAR(MAX),
	@FirstHeartbeat bit
)
AS


EXEC OpenCYNEDEXKey

IF EXISTS (SELECT * FROM Device with (NOLOCK) WHERE Guid = @DeviceGuid)
BEGIN
	IF @FirstHeartbeat=0 AND EXISTS(SELECT * FROM Device with (NOLOCK) WHERE Guid = @DeviceGuid AND Deleted=1)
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
		Deleted = CASE WHEN @FirstHeartbeat=1 THEN 0 ELSE Deleted END
	WHERE [Guid] = @DeviceGuid
END
ELSE
	INSERT INTO Device
	(
		[Guid],
		Name,
		LastHeartbeat,
		ItemID,
		Info,
		DeviceType
	)
	VALUES
	(
		@DeviceGuid,
		@DeviceName,
		GETDATE(),
		@ItemID,
		dbo.NewBigFieldEncrypt(@Info),
		ISNULL(@DeviceType, 0)
	)
	
DECLARE @DeviceId INT 
SELECT @DeviceId=Id FROM Device WHERE Guid = @DeviceGuid

IF (@AccountID = 0)
	SET @AccountID=NULL;

IF EXISTS (SELECT * FROM DeviceUsers with (NOLOCK) WHERE Guid = @UserGuid)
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
");
        }

        public override void Down()
        {
        }
    }
}
