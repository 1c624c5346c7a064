/*
 * Creates the database schema for storing each device's local user accounts, local groups and
 * user-to-group memberships, as a single FluentMigrator migration whose Up method runs one T-SQL
 * script. The script first creates three tables that are keyed by generated GUIDs and tied to
 * Device rows. It then drops and recreates stored procedures that page, read, insert, update and
 * delete those rows. Group lookups for a user go through the membership table, matching groups by
 * device and SID. Table creation is guarded and each procedure is dropped before it is created, so
 * existing tables are left as they are and the procedures are replaced with these definitions.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 3067 places this migration in FluentMigrator's ascending run order, and once the
    /// migration is applied the version is recorded, so Up does not run again on that database.
    /// Each table created here has a clustered primary key on a uniqueidentifier Id that defaults
    /// to newid(), so the insert procedures never supply an Id. Each also has a foreign key to
    /// Device.ID with ON DELETE CASCADE, so deleting a device deletes its users, groups and
    /// membership rows, and a nonclustered index on DeviceId for the per-device reads and deletes.
    /// Membership rows hold user and group names and SIDs as plain text, not as keys.
    /// </summary>
    [Migration(3067, "#393. Local Account Audit/Password Reset. DB tables")]
    public class Migration3067 : Migration
    {
        /// <summary>
        /// The GO lines separate batches, which T-SQL needs because CREATE PROCEDURE must be the
        /// first statement of its batch, after the IF EXISTS/DROP batch. ANSI_NULLS and
        /// QUOTED_IDENTIFIER are set just before each CREATE PROCEDURE because SQL Server stores
        /// those settings with the procedure. GetDeviceLocalGroupsForUser matches a membership by
        /// UserSID when the row has one, and by UserName only when its UserSID is NULL. It then
        /// joins groups on device and GroupSID, and DISTINCT drops repeated groups.
        /// UpdateDeviceLocalUser leaves DeviceId unchanged, while UpdateDeviceLocalGroup also
        /// rewrites it.
        /// </summary>
        public override void Up()
        {
            // GetDeviceLocalUsers builds dynamic SQL and runs it with sp_executesql, returning two
            // result sets: the total count of matching rows, then one page of rows. A non-empty
            // @FilterValue is used as a LIKE pattern as given. It is matched against the
            // QUOTENAME-quoted @FilterColumn, or against Name, Caption, Description, Domain,
            // FullName and Status when no column is named, and NULL columns are read as empty. The
            // sort text is split into a field and a direction, and a "u." prefix and brackets are
            // stripped; an unknown column falls back to Name. So "u.[LastLogin] desc" becomes
            // "u.[LastLogin] DESC" and "Foo" becomes "u.[Name] ASC". Rows StartRow+1 through
            // StartRow+MaximumRows are kept, so 20 and 10 return rows 21 to 30.
            Execute.Sql(@"--add new table
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'DeviceLocalUser')
BEGIN
	SET ANSI_NULLS ON
	SET QUOTED_IDENTIFIER ON

	CREATE TABLE [dbo].[DeviceLocalUser](
		[Id] [uniqueidentifier] NOT NULL,
		[DeviceId] [int] NOT NULL,
		[Name] [nvarchar](512) NOT NULL,
		[AccountType] [int] NOT NULL,
		[Caption] [nvarchar](512) NULL,
		[Description] [nvarchar](512) NULL,
		[Disabled] [bit] NOT NULL,
		[Domain] [nvarchar](512) NULL,
		[FullName] [nvarchar](512) NULL,
		[InstallDate] [datetime] NULL,
		[LocalAccount] [bit] NOT NULL,
		[Lockout] [bit] NOT NULL,
		[PasswordChangeable] [bit] NOT NULL,
		[PasswordExpires] [bit] NOT NULL,
		[PasswordRequired] [bit] NOT NULL,
		[PasswordExpired] [bit] NOT NULL,
		[LastLogin] [datetime] NULL,
		[LastPasswordSet] [datetime] NULL,
		[SID] [nvarchar](512) NULL,
		[SIDType] [int] NOT NULL,
		[Status] [nvarchar](1024) NULL,
		[LastUpdate] [datetime] NOT NULL,
	 CONSTRAINT [PK_DeviceLocalUser_1] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[DeviceLocalUser] ADD  CONSTRAINT [DF_DeviceLocalUser_Id]  DEFAULT (newid()) FOR [Id]

	ALTER TABLE [dbo].[DeviceLocalUser]  WITH CHECK ADD  CONSTRAINT [FK_DeviceLocalUser_Device] FOREIGN KEY([DeviceId])
	REFERENCES [dbo].[Device] ([ID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[DeviceLocalUser] CHECK CONSTRAINT [FK_DeviceLocalUser_Device]

	CREATE NONCLUSTERED INDEX [DeviceLocalUser_DeviceId] ON [dbo].[DeviceLocalUser]
	(
		[DeviceId] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
END
GO


IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'DeviceLocalGroup')
BEGIN
	SET ANSI_NULLS ON
	SET QUOTED_IDENTIFIER ON

	CREATE TABLE [dbo].[DeviceLocalGroup](
		[Id] [uniqueidentifier] NOT NULL,
		[DeviceId] [int] NOT NULL,
		[Name] [nvarchar](512) NOT NULL,
		[Caption] [nvarchar](512) NULL,
		[Description] [nvarchar](512) NULL,
		[Domain] [nvarchar](512) NULL,
		[InstallDate] [datetime] NULL,
		[LocalAccount] [bit] NOT NULL,
		[SID] [nvarchar](512) NULL,
		[SIDType] [int] NOT NULL,
		[Status] [nvarchar](1024) NULL,
		[LastUpdate] [datetime] NOT NULL,
	 CONSTRAINT [PK_DeviceLocalGroup_1] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[DeviceLocalGroup] ADD  CONSTRAINT [DF_DeviceLocalGroup_Id]  DEFAULT (newid()) FOR [Id]

	ALTER TABLE [dbo].[DeviceLocalGroup]  WITH CHECK ADD  CONSTRAINT [FK_DeviceLocalGroup_Device] FOREIGN KEY([DeviceId])
	REFERENCES [dbo].[Device] ([ID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[DeviceLocalGroup] CHECK CONSTRAINT [FK_DeviceLocalGroup_Device]

	CREATE NONCLUSTERED INDEX [DeviceLocalGroup_DeviceId] ON [dbo].[DeviceLocalGroup]
	(
		[DeviceId] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
END
GO


IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'DeviceLocalUserMemberOf')
BEGIN
	SET ANSI_NULLS ON
	SET QUOTED_IDENTIFIER ON

	CREATE TABLE [dbo].[DeviceLocalUserMemberOf](
		[Id] [uniqueidentifier] NOT NULL,
		[DeviceId] [int] NOT NULL,
		[UserSID] [nvarchar](512) NULL,
		[UserName] [nvarchar](512) NOT NULL,
		[GroupSID] [nvarchar](512) NULL,
		[GroupName] [nvarchar](512) NOT NULL,
		[LastUpdate] [datetime] NOT NULL,
	 CONSTRAINT [PK_DeviceLocalUserMemberOf_1] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[DeviceLocalUserMemberOf] ADD  CONSTRAINT [DF_DeviceLocalUserMemberOf_Id]  DEFAULT (newid()) FOR [Id]

	ALTER TABLE [dbo].[DeviceLocalUserMemberOf]  WITH CHECK ADD  CONSTRAINT [FK_DeviceLocalUserMemberOf_Device] FOREIGN KEY([DeviceId])
	REFERENCES [dbo].[Device] ([ID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[DeviceLocalUserMemberOf] CHECK CONSTRAINT [FK_DeviceLocalUserMemberOf_Device]

	CREATE NONCLUSTERED INDEX [DeviceLocalUserMemberOf_DeviceId] ON [dbo].[DeviceLocalUserMemberOf]
	(
		[DeviceId] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDeviceLocalUsers')
DROP PROCEDURE [dbo].[GetDeviceLocalUsers]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetDeviceLocalUsers]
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

	DECLARE @sortField nvarchar(300)
	DECLARE @sortDirection nvarchar(10)
	SET @SortColumn = LTRIM(RTRIM(@SortColumn))
	SET @sortDirection = 'ASC'
	IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
	BEGIN
		SET @sortDirection = 'DESC'
		SET @sortField = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
	END
	ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
		SET @sortField = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
	ELSE
		SET @sortField = @SortColumn

	IF LOWER(LEFT(@sortField, 2)) = 'u.'
		SET @sortField = SUBSTRING(@sortField, 3, 300)
	SET @sortField = REPLACE(REPLACE(@sortField, '[', ''), ']', '')

	IF COL_LENGTH('dbo.DeviceLocalUser', @sortField) IS NULL
		SET @sortField = 'Name'

	SET @SortColumn = 'u.' + QUOTENAME(@sortField) + ' ' + @sortDirection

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
		  ,u.[LocalAccount]
		  ,u.[Lockout]
		  ,u.[PasswordChangeable]
		  ,u.[PasswordExpires]
		  ,u.[PasswordRequired]
		  ,u.[PasswordExpired]
		  ,u.[LastLogin]
		  ,u.[LastPasswordSet]
		  ,u.[SID]
		  ,u.[SIDType]
		  ,u.[Status]
		  ,u.[LastUpdate]
	' +	@fromSql +'
		JOIN @Items I ON I.ID = U.ID
		ORDER BY ' + @SortColumn

	exec sp_executesql @sql, N'@DeviceId int, @FilterColumn nvarchar(50), @FilterValue nvarchar(50), @SortColumn nvarchar(300), @StartRow int, @MaximumRows int',
	@DeviceId, @FilterColumn, @FilterValue, @SortColumn, @StartRow, @MaximumRows
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDeviceLocalUser')
DROP PROCEDURE [dbo].[GetDeviceLocalUser]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetDeviceLocalUser]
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
		,[LocalAccount]
		,[Lockout]
		,[PasswordChangeable]
		,[PasswordExpires]
		,[PasswordRequired]
		,[PasswordExpired]
		,[LastLogin]
		,[LastPasswordSet]
		,[SID]
		,[SIDType]
		,[Status]
		,[LastUpdate]
	FROM [dbo].[DeviceLocalUser]
	WHERE [Id] = @Id
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddDeviceLocalUser')
DROP PROCEDURE [dbo].[AddDeviceLocalUser]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[AddDeviceLocalUser]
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
	@LocalAccount bit,
	@Lockout bit,
	@PasswordChangeable bit,
	@PasswordExpires bit,
	@PasswordRequired bit,
	@PasswordExpired bit,
	@LastLogin datetime,
	@LastPasswordSet datetime,
	@SID nvarchar(512),
	@SIDType int,
	@Status nvarchar(1024),
	@LastUpdate datetime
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
           ,[LocalAccount]
           ,[Lockout]
           ,[PasswordChangeable]
           ,[PasswordExpires]
           ,[PasswordRequired]
		   ,[PasswordExpired]
		   ,[LastLogin]
		   ,[LastPasswordSet]
           ,[SID]
           ,[SIDType]
           ,[Status]
           ,[LastUpdate])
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
			@LocalAccount,
			@Lockout,
			@PasswordChangeable,
			@PasswordExpires,
			@PasswordRequired,
			@PasswordExpired,
		    @LastLogin,
		    @LastPasswordSet,
			@SID,
			@SIDType,
			@Status,
			@LastUpdate)
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateDeviceLocalUser')
DROP PROCEDURE [dbo].[UpdateDeviceLocalUser]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[UpdateDeviceLocalUser]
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
	@LocalAccount bit,
	@Lockout bit,
	@PasswordChangeable bit,
	@PasswordExpires bit,
	@PasswordRequired bit,
	@PasswordExpired bit,
	@LastLogin datetime,
	@LastPasswordSet datetime,
	@SID nvarchar(512),
	@SIDType int,
	@Status nvarchar(1024),
	@LastUpdate datetime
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
           ,[LocalAccount] = @LocalAccount
           ,[Lockout] = @Lockout
           ,[PasswordChangeable] = @PasswordChangeable
           ,[PasswordExpires] = @PasswordExpires
           ,[PasswordRequired] = @PasswordRequired
		   ,[PasswordExpired] = @PasswordExpired
		   ,[LastLogin] = @LastLogin
		   ,[LastPasswordSet] = @LastPasswordSet
           ,[SID] = @SID
           ,[SIDType] = @SIDType
           ,[Status] = @Status
           ,[LastUpdate] = @LastUpdate
     WHERE [Id] = @Id
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteDeviceLocalUser')
DROP PROCEDURE [dbo].[DeleteDeviceLocalUser]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[DeleteDeviceLocalUser]
(
	@Id uniqueidentifier
)
AS
BEGIN
	DELETE FROM [dbo].[DeviceLocalUser]
    WHERE [Id] = @Id
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteDeviceLocalUsersByDeviceId')
DROP PROCEDURE [dbo].[DeleteDeviceLocalUsersByDeviceId]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[DeleteDeviceLocalUsersByDeviceId]
(
	@DeviceId int
)
AS
BEGIN
	DELETE FROM [dbo].[DeviceLocalUser]
    WHERE [DeviceId] = @DeviceId
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDeviceLocalGroups')
DROP PROCEDURE [dbo].[GetDeviceLocalGroups]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetDeviceLocalGroups]
(
	@DeviceId int
)
AS
BEGIN
	SELECT [Id]
		  ,[DeviceId]
		  ,[Name]
		  ,[Caption]
		  ,[Description]
		  ,[Domain]
		  ,[InstallDate]
		  ,[LocalAccount]
		  ,[SID]
		  ,[SIDType]
		  ,[Status]
		  ,[LastUpdate]
	  FROM [dbo].[DeviceLocalGroup]
	  WHERE [DeviceId] = @DeviceId
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDeviceLocalGroupsForUser')
DROP PROCEDURE [dbo].[GetDeviceLocalGroupsForUser]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetDeviceLocalGroupsForUser]
(
	@DeviceId int,
	@UserSID nvarchar(512),
	@UserName nvarchar(512)
)
AS
BEGIN
	SELECT DISTINCT g.[Id]
		  ,g.[DeviceId]
		  ,g.[Name]
		  ,g.[Caption]
		  ,g.[Description]
		  ,g.[Domain]
		  ,g.[InstallDate]
		  ,g.[LocalAccount]
		  ,g.[SID]
		  ,g.[SIDType]
		  ,g.[Status]
		  ,g.[LastUpdate]
	  FROM [dbo].[DeviceLocalUserMemberOf] gmo 
	  INNER JOIN [dbo].[DeviceLocalGroup] g ON gmo.DeviceId = g.DeviceId AND gmo.GroupSID = g.[SID] 
	  WHERE gmo.[DeviceId] = @DeviceId AND 
	  (
		(gmo.[UserSID] is not null and gmo.[UserSID] = @UserSID) 
		 OR
		(gmo.[UserSID] is null and gmo.[UserName] = @UserName)
	  )
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddDeviceLocalGroup')
DROP PROCEDURE [dbo].[AddDeviceLocalGroup]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[AddDeviceLocalGroup]
(
	@DeviceId int,
	@Name nvarchar(512),
	@Caption nvarchar(512),
	@Description nvarchar(512),
	@Domain nvarchar(512),
	@InstallDate datetime,
	@LocalAccount bit,
	@SID nvarchar(512),
	@SIDType int,
	@Status nvarchar(1024),
	@LastUpdate datetime
)
AS
BEGIN
	INSERT INTO [dbo].[DeviceLocalGroup]
           ([DeviceId]
           ,[Name]
           ,[Caption]
           ,[Description]
           ,[Domain]
           ,[InstallDate]
           ,[LocalAccount]
           ,[SID]
           ,[SIDType]
           ,[Status]
           ,[LastUpdate])
     VALUES
           (@DeviceId,
			@Name,
			@Caption,
			@Description,
			@Domain,
			@InstallDate,
			@LocalAccount,
			@SID,
			@SIDType,
			@Status,
			@LastUpdate)
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateDeviceLocalGroup')
DROP PROCEDURE [dbo].[UpdateDeviceLocalGroup]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[UpdateDeviceLocalGroup]
(
	@Id uniqueidentifier,
	@DeviceId int,
	@Name nvarchar(512),
	@Caption nvarchar(512),
	@Description nvarchar(512),
	@Domain nvarchar(512),
	@InstallDate datetime,
	@LocalAccount bit,
	@SID nvarchar(512),
	@SIDType int,
	@Status nvarchar(1024),
	@LastUpdate datetime
)
AS
BEGIN
	UPDATE [dbo].[DeviceLocalGroup]
	SET [DeviceId] = @DeviceId
           ,[Name] = @Name
           ,[Caption] = @Caption
           ,[Description] = @Description
           ,[Domain] = @Domain
           ,[InstallDate] = @InstallDate
           ,[LocalAccount] = @LocalAccount
           ,[SID] = @SID
           ,[SIDType] = @SIDType
           ,[Status] = @Status
           ,[LastUpdate] = @LastUpdate
     WHERE [Id] = @Id
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteDeviceLocalGroup')
DROP PROCEDURE [dbo].[DeleteDeviceLocalGroup]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[DeleteDeviceLocalGroup]
(
	@Id uniqueidentifier
)
AS
BEGIN
	DELETE FROM [dbo].[DeviceLocalGroup]
    WHERE [Id] = @Id
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteDeviceLocalGroupsByDeviceId')
DROP PROCEDURE [dbo].[DeleteDeviceLocalGroupsByDeviceId]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[DeleteDeviceLocalGroupsByDeviceId]
(
	@DeviceId int
)
AS
BEGIN
	DELETE FROM [dbo].[DeviceLocalGroup]
    WHERE [DeviceId] = @DeviceId
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddDeviceLocalUserMemberOf')
DROP PROCEDURE [dbo].[AddDeviceLocalUserMemberOf]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[AddDeviceLocalUserMemberOf]
(
	@DeviceId int,
	@UserSID nvarchar(512),
	@UserName nvarchar(512),
	@GroupSID nvarchar(512),
	@GroupName nvarchar(512),
	@LastUpdate datetime
)
AS
BEGIN
	INSERT INTO [dbo].[DeviceLocalUserMemberOf]
           ([DeviceId]
           ,[UserSID]
           ,[UserName]
           ,[GroupSID]
           ,[GroupName]
           ,[LastUpdate])
     VALUES
           (@DeviceId
           ,@UserSID
           ,@UserName
           ,@GroupSID
           ,@GroupName
           ,@LastUpdate)
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteDeviceLocalUserMemberOfByDeviceId')
DROP PROCEDURE [dbo].[DeleteDeviceLocalUserMemberOfByDeviceId]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[DeleteDeviceLocalUserMemberOfByDeviceId]
(
	@DeviceId int
)
AS
BEGIN
	DELETE FROM [dbo].[DeviceLocalUserMemberOf]
    WHERE [DeviceId] = @DeviceId
END
GO");
        }

        public override void Down()
        {
        }
    }
}
