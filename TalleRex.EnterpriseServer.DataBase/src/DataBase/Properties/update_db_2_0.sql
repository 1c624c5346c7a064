UPDATE OS SET Name=REPLACE(Name,'Windows Server 2019 Core','Windows Server 2019');
UPDATE OS SET Name=REPLACE(Name,'Windows Server 2019 Nano','Windows Server 2019');
IF EXISTS(SELECT
       *
     FROM SYS.OBJECTS
    WHERE object_id = OBJECT_ID(N'[dbo].[SetDevice]')
      AND type in (N'P'))
  DROP PROCEDURE SetDevice
;

EXEC(N'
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
');
GO
