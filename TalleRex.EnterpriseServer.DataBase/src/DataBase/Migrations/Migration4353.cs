/*
 * Schema migration that, when applied, runs one SQL Server script to extend device local-user
 * records and to track the current user of each device. It adds a LocalAccount bit to
 * DeviceLocalUser and rewrites the procedures that list, read, add and update those rows so the
 * column is carried through. It creates DeviceActiveUsers, with one row per device holding the
 * current user Guid, and DeviceActiveUsersHistory, which a trigger fills whenever that Guid
 * changes. The SetDevice and DeviceLightHeartbeat procedures then write the reporting user into
 * DeviceActiveUsers on each heartbeat.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator orders migrations by the version 4353 and records it once applied, so Up runs
    /// once per database. The IF EXISTS guards still let the script run against a partly changed
    /// schema. DeviceActiveUsers is dropped, rebuilt and seeded with one row per existing Device,
    /// with UserGuid NULL. Trigger_Device_AfterInsert adds that row, plus DeviceInfo, for each new
    /// device, and ON DELETE CASCADE removes it with the device. The AFTER UPDATE trigger logs
    /// history only where the new UserGuid is non-null and differs from the old one: NULL to A logs
    /// A, while A to A or A to NULL logs nothing.
    /// </summary>
    [Migration(4353, "#12387: Refactor Device Users and get it from OS functions")]
    public class Migration4353 : Migration
    {
        /// <summary>
        /// Order matters here. The LocalAccount column is added in its own batch before the
        /// procedures that name it are altered, and each table is created before the triggers and
        /// procedures that write to it. SetDevice returns -3703 without changes when a Deleted
        /// device sends a heartbeat that is not its first, and a first heartbeat clears the flag. A
        /// new device gets copies of the top-level WinAgentSettings rows for its ItemId, and an
        /// AccountID of 0 is stored as NULL. SetDevice and DeviceLightHeartbeat change
        /// DeviceActiveUsers only for a non-null user that differs from the stored one.
        /// </summary>
        public override void Up()
        {
            // GetDeviceLocalUsers builds dynamic SQL but passes the device, filter value and
            // paging numbers to sp_executesql as parameters, and wraps column names in QUOTENAME.
            // The sort text is normalised: a trailing ' desc' or ' asc' is split off, a 'u.'
            // prefix and brackets are removed, and the name is checked against the table's
            // columns, falling back to Name ASC. For example, 'u.[LastLogin] desc' becomes
            // u.[LastLogin] DESC. It returns the match count, then rows StartRow+1 through
            // StartRow+MaximumRows, so 20 and 10 give rows 21 to 30. IsOnline is set when a
            // matching DeviceUsers row for the device has a heartbeat in the last seven minutes.
            Execute.Sql(@"
IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'LocalAccount' AND Object_ID = Object_ID(N'dbo.DeviceLocalUser'))
BEGIN
	ALTER TABLE [dbo].[DeviceLocalUser]	ADD LocalAccount bit not null DEFAULT (1);
END
GO

ALTER PROCEDURE [dbo].[GetDeviceLocalUsers]
(
	@DeviceId int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(300),
	@StartRow int,
	@MaximumRows int
)
AS
BEGIN
	DECLARE @condition nvarchar(700)
	SET @condition = 'u.DeviceId = @DeviceId'

	IF @FilterValue <> '' AND @FilterValue IS NOT NULL
	BEGIN
		IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		BEGIN
			SET @FilterColumn = 'u.' + QUOTENAME(@FilterColumn)
			SET @condition = @condition + ' AND ' + ' ISNULL('+@FilterColumn+','''')' + ' LIKE @FilterValue'
		END
		ELSE
			SET @condition = @condition + '
				AND (ISNULL(u.Name,'''') LIKE @FilterValue
				OR ISNULL(u.Caption,'''') LIKE @FilterValue
				OR ISNULL(u.Description,'''') LIKE @FilterValue
				OR ISNULL(u.Domain,'''') LIKE @FilterValue
				OR ISNULL(u.FullName,'''') LIKE @FilterValue
				OR ISNULL(u.Status,'''') LIKE @FilterValue)'
	END

	DECLARE @sortDirection nvarchar(4)
	SET @sortDirection = 'ASC'
	SET @SortColumn = LTRIM(RTRIM(ISNULL(@SortColumn, '')))

	IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
	BEGIN
		SET @sortDirection = 'DESC'
		SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
	END
	ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
	BEGIN
		SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
	END

	IF LEFT(@SortColumn, 2) = 'u.'
		SET @SortColumn = SUBSTRING(@SortColumn, 3, 300)

	SET @SortColumn = REPLACE(REPLACE(@SortColumn, '[', ''), ']', '')

	IF (@SortColumn = '' OR NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = @SortColumn AND Object_ID = Object_ID(N'dbo.DeviceLocalUser')))
	BEGIN
		SET @SortColumn = 'Name'
		SET @sortDirection = 'ASC'
	END

	SET @SortColumn = 'u.' + QUOTENAME(@SortColumn) + ' ' + @sortDirection

	DECLARE @fromSql nvarchar(700)
	SET @fromSql = '
	FROM [dbo].[DeviceLocalUser] u'

	DECLARE @sql nvarchar(3500)

	set @sql = '
	SELECT COUNT(u.ID) ' + @fromSql + ' WHERE ' + @condition + '

	DECLARE @Items AS TABLE
	(
		ID uniqueidentifier
	);

	WITH TempItems AS (
		SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortColumn + ') as Row, U.ID '
		+ @fromSql + ' WHERE ' + @condition + '
	)

	INSERT INTO @Items
	SELECT ID FROM TempItems
	WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

	SELECT 
		  u.[Id]
		  ,u.[DeviceId]
		  ,u.[Name]
		  ,u.[AccountType]
		  ,u.[Caption]
		  ,u.[Description]
		  ,u.[Disabled]
		  ,u.[Domain]
		  ,u.[FullName]
		  ,u.[InstallDate]
		  ,u.[Lockout]
		  ,u.[PasswordChangeable]
		  ,u.[PasswordExpires]
		  ,u.[PasswordRequired]
		  ,u.[PasswordExpired]
		  ,u.[LastLogin]
		  ,u.[LastPasswordSet]
		  ,u.[SID]
		  ,u.[Status]
		  ,u.[LastUpdate]
		  ,u.[LocalAccount]
		  ,CAST (CASE WHEN EXISTS(SELECT ID FROM DeviceUsers WHERE DeviceUsers.DeviceId=u.[DeviceId] AND DeviceUsers.Name=u.Caption AND DeviceUsers.LastHeartbeat >= DATEADD(MINUTE, -7, GETDATE())) THEN 1 ELSE 0 END as bit) as IsOnline
	' +	@fromSql +'
		JOIN @Items I ON I.ID = U.ID
		ORDER BY ' + @SortColumn

	exec sp_executesql @sql, N'@DeviceId int, @FilterColumn nvarchar(50), @FilterValue nvarchar(50), @SortColumn nvarchar(300), @StartRow int, @MaximumRows int',
	@DeviceId, @FilterColumn, @FilterValue, @SortColumn, @StartRow, @MaximumRows
END
GO

ALTER PROCEDURE [dbo].[GetDeviceLocalUser]
(
	@Id uniqueidentifier
)
AS
BEGIN
	SELECT TOP (1) [Id]
		,[DeviceId]
		,[Name]
		,[AccountType]
		,[Caption]
		,[Description]
		,[Disabled]
		,[Domain]
		,[FullName]
		,[InstallDate]
		,[Lockout]
		,[PasswordChangeable]
		,[PasswordExpires]
		,[PasswordRequired]
		,[PasswordExpired]
		,[LastLogin]
		,[LastPasswordSet]
		,[SID]
		,[Status]
		,[LastUpdate]
		,[LocalAccount]
	FROM [dbo].[DeviceLocalUser]
	WHERE [Id] = @Id
END
GO

ALTER PROCEDURE [dbo].[AddDeviceLocalUser]
(
	@DeviceId int,
	@Name nvarchar(512),
	@AccountType int,
	@Caption nvarchar(512),
	@Description nvarchar(512),
	@Disabled bit,
	@Domain nvarchar(512),
	@FullName nvarchar(512),
	@InstallDate datetime,
	@Lockout bit,
	@PasswordChangeable bit,
	@PasswordExpires bit,
	@PasswordRequired bit,
	@PasswordExpired bit,
	@LastLogin datetime,
	@LastPasswordSet datetime,
	@SID nvarchar(512),
	@Status nvarchar(1024),
	@LastUpdate datetime,
	@LocalAccount bit
)
AS
BEGIN
	INSERT INTO [dbo].[DeviceLocalUser]
           ([DeviceId]
           ,[Name]
           ,[AccountType]
           ,[Caption]
           ,[Description]
           ,[Disabled]
           ,[Domain]
           ,[FullName]
           ,[InstallDate]
           ,[Lockout]
           ,[PasswordChangeable]
           ,[PasswordExpires]
           ,[PasswordRequired]
		   ,[PasswordExpired]
		   ,[LastLogin]
		   ,[LastPasswordSet]
           ,[SID]
           ,[Status]
           ,[LastUpdate]
		   ,[LocalAccount])
     VALUES
           (@DeviceId,
			@Name,
			@AccountType,
			@Caption,
			@Description,
			@Disabled,
			@Domain,
			@FullName,
			@InstallDate,
			@Lockout,
			@PasswordChangeable,
			@PasswordExpires,
			@PasswordRequired,
			@PasswordExpired,
		    @LastLogin,
		    @LastPasswordSet,
			@SID,
			@Status,
			@LastUpdate,
			@LocalAccount)
END
GO

ALTER PROCEDURE [dbo].[UpdateDeviceLocalUser]
(
	@Id uniqueidentifier,
	@Name nvarchar(512),
	@AccountType int,
	@Caption nvarchar(512),
	@Description nvarchar(512),
	@Disabled bit,
	@Domain nvarchar(512),
	@FullName nvarchar(512),
	@InstallDate datetime,
	@Lockout bit,
	@PasswordChangeable bit,
	@PasswordExpires bit,
	@PasswordRequired bit,
	@PasswordExpired bit,
	@LastLogin datetime,
	@LastPasswordSet datetime,
	@SID nvarchar(512),
	@Status nvarchar(1024),
	@LastUpdate datetime,
	@LocalAccount bit
)
AS
BEGIN
	UPDATE [dbo].[DeviceLocalUser]
	SET    [Name] = @Name
           ,[AccountType] = @AccountType
           ,[Caption] = @Caption
           ,[Description] = @Description
           ,[Disabled] = @Disabled
           ,[Domain] = @Domain
           ,[FullName] = @FullName
           ,[InstallDate] = @InstallDate
           ,[Lockout] = @Lockout
           ,[PasswordChangeable] = @PasswordChangeable
           ,[PasswordExpires] = @PasswordExpires
           ,[PasswordRequired] = @PasswordRequired
		   ,[PasswordExpired] = @PasswordExpired
		   ,[LastLogin] = @LastLogin
		   ,[LastPasswordSet] = @LastPasswordSet
           ,[SID] = @SID
           ,[Status] = @Status
           ,[LastUpdate] = @LastUpdate
		   ,[LocalAccount]=@LocalAccount
     WHERE [Id] = @Id
END
GO

IF EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceActiveUsers')
BEGIN
	DROP TABLE DeviceActiveUsers;
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceActiveUsers')
BEGIN
	CREATE TABLE [dbo].DeviceActiveUsers (
		[DeviceId] int NOT NULL PRIMARY KEY,
		[DeviceGuid] uniqueidentifier NOT NULL,
		[UserGuid] uniqueidentifier NULL,
		CONSTRAINT UC_DeviceActiveUsers_DeviceGuid UNIQUE (DeviceGuid),
		FOREIGN KEY (DeviceId) REFERENCES Device(Id) ON DELETE CASCADE
	)

	DECLARE @sql nvarchar(max);
	SET @sql = 'INSERT INTO DeviceActiveUsers (DeviceId, DeviceGuid) SELECT Id, Guid FROM Device;';
	exec sp_executesql @sql;	
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE [object_id] = OBJECT_ID(N'[dbo].[Trigger_DeviceActiveUsers_AfterUpdate]')
               AND [type] = 'TR')
BEGIN
	DROP TRIGGER [dbo].Trigger_DeviceActiveUsers_AfterUpdate;
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name='IDX_DeviceActiveUsers_DeviceGuid' AND object_id = OBJECT_ID('dbo.DeviceActiveUsers'))
BEGIN
	CREATE INDEX IDX_DeviceActiveUsers_DeviceGuid ON dbo.DeviceActiveUsers (DeviceGuid)
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name='IDX_DeviceActiveUsers_UserGuid' AND object_id = OBJECT_ID('dbo.DeviceActiveUsers'))
BEGIN
	CREATE INDEX IDX_DeviceActiveUsers_UserGuid ON dbo.DeviceActiveUsers (UserGuid)
END
GO

IF EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceActiveUsersHistory')
BEGIN
	DROP TABLE DeviceActiveUsersHistory;
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceActiveUsersHistory')
BEGIN
	CREATE TABLE [dbo].DeviceActiveUsersHistory (
		[Id] int NOT NULL PRIMARY KEY IDENTITY (1,1),
		[DeviceId] int NOT NULL,
		[DeviceGuid] uniqueidentifier NOT NULL,
		[UserGuid] uniqueidentifier NOT NULL,
		[LoginDate] datetime NOT NULL DEFAULT (GETDATE()),
		FOREIGN KEY (DeviceId) REFERENCES Device(Id) ON DELETE CASCADE
	)
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name='IDX_DeviceActiveUsersHistory_DeviceGuid' AND object_id = OBJECT_ID('dbo.DeviceActiveUsersHistory'))
BEGIN
	CREATE INDEX IDX_DeviceActiveUsersHistory_DeviceGuid ON dbo.DeviceActiveUsersHistory (DeviceGuid)
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name='IDX_DeviceActiveUsersHistory_UserGuid' AND object_id = OBJECT_ID('dbo.DeviceActiveUsersHistory'))
BEGIN
	CREATE INDEX IDX_DeviceActiveUsersHistory_UserGuid ON dbo.DeviceActiveUsersHistory (UserGuid)
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name='IDX_DeviceActiveUsersHistory_LoginDate' AND object_id = OBJECT_ID('dbo.DeviceActiveUsersHistory'))
BEGIN
	CREATE INDEX IDX_DeviceActiveUsersHistory_LoginDate ON dbo.DeviceActiveUsersHistory (LoginDate)
END
GO


CREATE TRIGGER Trigger_DeviceActiveUsers_AfterUpdate
   ON  dbo.DeviceActiveUsers 
   AFTER UPDATE
AS 
BEGIN
	SET NOCOUNT ON;
    INSERT INTO DeviceActiveUsersHistory (DeviceId, DeviceGuid, UserGuid) 
	SELECT i.DeviceId, i.DeviceGuid, i.UserGuid FROM inserted i
	JOIN deleted d ON d.DeviceId = i.DeviceId AND i.UserGuid IS NOT NULL AND (d.UserGuid IS NULL OR i.UserGuid <> d.UserGuid);
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE [object_id] = OBJECT_ID(N'[dbo].[Trigger_Device_AfterInsert]')
               AND [type] = 'TR')
BEGIN
	DROP TRIGGER [dbo].[Trigger_Device_AfterInsert];
END
GO
CREATE TRIGGER Trigger_Device_AfterInsert
   ON  dbo.Device 
   AFTER INSERT
AS 
BEGIN
	SET NOCOUNT ON;
    INSERT INTO DeviceInfo (Id, Guid) SELECT Id, Guid FROM inserted;
	INSERT INTO DeviceActiveUsers (DeviceId, DeviceGuid) SELECT Id, Guid FROM inserted;
END
GO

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
IF (@UserGuid IS NOT NULL)
BEGIN
	UPDATE DeviceActiveUsers SET UserGuid = @UserGuid WHERE DeviceId=@DeviceId AND (UserGuid IS NULL OR UserGuid IS NOT NULL AND UserGuid != @UserGuid);
END 

EXEC CloseCYNEDEXKey
SELECT 0;
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeviceLightHeartbeat')
DROP PROCEDURE DeviceLightHeartbeat
GO
CREATE PROCEDURE [dbo].[DeviceLightHeartbeat]
(
	@DeviceGuid UNIQUEIDENTIFIER,
	@UserGuid UNIQUEIDENTIFIER
)
AS
	UPDATE Device
	SET [LastHeartbeat] = GETDATE()
	WHERE [Guid] = @DeviceGuid;
	IF @UserGuid IS NOT NULL
	BEGIN 
		UPDATE DeviceUsers
		SET LastHeartbeat = GETDATE()
		WHERE 
			[Guid] = @UserGuid
		UPDATE DeviceActiveUsers SET UserGuid = @UserGuid WHERE DeviceGuid=@DeviceGuid AND (UserGuid IS NULL OR UserGuid IS NOT NULL AND UserGuid != @UserGuid);
	END
GO
");
        }
        /// <summary>
        /// Down runs no statements, so rolling back this version leaves the column, tables,
        /// triggers and procedure bodies as Up left them.
        /// </summary>
        public override void Down() { }
    }
}
