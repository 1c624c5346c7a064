/*
 * Migration 4350 runs one T-SQL script that adds a LocalAccount bit column to DeviceLocalUser,
 * defaulting to 1 so existing rows read as local accounts. It then alters the list, single-row,
 * insert and update procedures for that table so they read or write the new column. It also
 * creates DeviceActiveUsers, seeded with every current device's Id and Guid, and
 * DeviceActiveUsersHistory with indexes on UserGuid and LoginDate. The column, table and index
 * steps check the sys catalogs first, and ALTER PROCEDURE simply replaces a body, so the script
 * can run again on a database that already has them. GO lines split batches, because ALTER
 * PROCEDURE must begin its own batch.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order and records each applied
    /// version, so Up runs once per database unless that version record is removed.
    /// </summary>
    [Migration(4350, "#12363: [Devices] Defender Recommendations and Vulnerability Data - 3")]

    public class Migration4350 : Migration
    {
        /// <summary>
        /// In GetDeviceLocalUsers, a non-empty FilterValue is used as a LIKE pattern as given, so
        /// any wildcards come from the caller. With a FilterColumn it tests only that column,
        /// wrapped in QUOTENAME; without one it tests Name, Caption, Description, Domain, FullName
        /// and Status, with NULLs compared as empty text. The sort string is normalised: a trailing
        /// DESC or ASC is split off, a u. prefix and brackets are removed, and the name is kept
        /// only if DeviceLocalUser has that column, otherwise Name is used. For example,
        /// 'u.[LastLogin] DESC' stays u.[LastLogin] DESC, while 'Foo', null or empty become
        /// u.[Name] ASC.
        /// </summary>
        public override void Up()
        {
            // The dynamic query returns two result sets: first the count of all rows matching the
            // device and filter, then one page. For the page, ROW_NUMBER over the chosen sort
            // numbers the matches from 1, and rows StartRow+1 through StartRow+MaximumRows are
            // kept, so StartRow 20 and MaximumRows 10 give rows 21 to 30. Page rows are joined
            // back by ID and ordered by the same sort. IsOnline is 1 when a DeviceUsers row for
            // the same device, whose Name equals this row's Caption, has a LastHeartbeat within
            // the last 7 minutes of server time.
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

	IF (@SortColumn IS NULL OR @SortColumn = '')
	BEGIN
		SET @SortColumn = 'u.Name ASC'
	END

	DECLARE @SortDirection nvarchar(4) = 'ASC'
	DECLARE @SortName nvarchar(300) = LTRIM(RTRIM(@SortColumn))
	IF @SortName LIKE '% DESC'
	BEGIN
		SET @SortDirection = 'DESC'
		SET @SortName = LEFT(@SortName, LEN(@SortName) - 5)
	END
	ELSE IF @SortName LIKE '% ASC'
	BEGIN
		SET @SortName = LEFT(@SortName, LEN(@SortName) - 4)
	END
	SET @SortName = RTRIM(@SortName)
	IF @SortName LIKE 'u.%'
		SET @SortName = SUBSTRING(@SortName, 3, 300)
	SET @SortName = REPLACE(REPLACE(@SortName, '[', ''), ']', '')
	IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = @SortName AND Object_ID = Object_ID(N'dbo.DeviceLocalUser'))
		SET @SortName = 'Name'
	SET @SortColumn = 'u.' + QUOTENAME(@SortName) + ' ' + @SortDirection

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

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceActiveUsers')
BEGIN
	CREATE TABLE [dbo].DeviceActiveUsers (
		[Id] int NOT NULL PRIMARY KEY,
		[Guid] uniqueidentifier NOT NULL,
		[UserGuid] uniqueidentifier NULL,
		CONSTRAINT UC_DeviceActiveUsers_Guid UNIQUE (Guid),
		FOREIGN KEY (Id) REFERENCES Device(Id) ON DELETE CASCADE
	)

	DECLARE @sql nvarchar(max);
	SET @sql = 'INSERT INTO DeviceActiveUsers (Id, Guid) SELECT Id, Guid FROM Device;';
	exec sp_executesql @sql;	
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceActiveUsersHistory')
BEGIN
	CREATE TABLE [dbo].DeviceActiveUsersHistory (
		[Id] int NOT NULL PRIMARY KEY,
		[Guid] uniqueidentifier NOT NULL,
		[UserGuid] uniqueidentifier NOT NULL,
		[LoginDate] datetime NOT NULL DEFAULT (GETDATE()),
		CONSTRAINT UC_DeviceActiveUsersHistory_Guid UNIQUE (Guid),
		FOREIGN KEY (Id) REFERENCES Device(Id) ON DELETE CASCADE
	)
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




");
        }

        /// <summary>
        /// Down is empty, so migrating below 4350 leaves the LocalAccount column, the altered
        /// procedures, both new tables and their indexes in place. Their foreign keys cascade, so
        /// deleting a Device still removes its rows from both tables.
        /// </summary>
        public override void Down()
        {
        }
    }
}
