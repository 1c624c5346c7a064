/*
 * Replaces the SetDevice stored procedure. It upserts a Device row by its GUID, then upserts the
 * DeviceUsers row for the given user GUID and points it at that device's Id. Up only runs the raw
 * SQL, and Down refuses to run.
 */
using System;
using FluentMigrator;
using TalleRex.EnterpriseServer.Database.Extensions;
using FluentMigrator.SqlAnywhere;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(4, "SetDevice procedure fix")]
    public class Migration0004 : Migration
    {
        public override void Up()
        {
            // The old procedure is dropped in its own GO batch because CREATE PROCEDURE must start
            // a batch. A device with Deleted=1 ends the call with SELECT -3703 before any row
            // changes. On update, NULL ItemID or Info keeps the stored value, but a NULL
            // DeviceType is written as 0. Info passes through dbo.NewBigFieldEncrypt between
            // OpenCYNEDEXKey and CloseCYNEDEXKey. An AccountID of 0 is saved as NULL, and success
            // returns SELECT 0.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'SetDevice')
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
	@Info NVARCHAR(MAX)
)
AS


EXEC OpenCYNEDEXKey

IF EXISTS (SELECT * FROM Device with (NOLOCK) WHERE Guid = @DeviceGuid)
BEGIN
	IF EXISTS (SELECT * FROM Device with (NOLOCK) WHERE Guid = @DeviceGuid AND Deleted=1)
	BEGIN
		SELECT -3703;
		RETURN;
	END
	UPDATE Device
	SET [Name] = @DeviceName,	
		[LastHeartbeat] = GETDATE(),
		ItemID = isnull(@ItemID, ItemID),
		[Info] = CASE WHEN @Info IS NULL THEN Info ELSE dbo.NewBigFieldEncrypt(@Info) END,
		DeviceType=ISNULL(@DeviceType, 0)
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
GO");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
