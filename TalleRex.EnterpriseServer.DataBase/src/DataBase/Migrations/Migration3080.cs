/*
 * Changes the device local user and group store through one raw SQL Server script. It first
 * removes the LocalAccount and SIDType columns from DeviceLocalUser and DeviceLocalGroup. It then
 * drops and recreates the procedures that read, add, update and delete those rows and the
 * membership rows in DeviceLocalUserMemberOf, and none of the recreated procedures name the
 * removed columns. Each column drop and procedure drop is guarded by a sys.columns or sys.objects
 * existence check, so a column or procedure that is already gone does not stop the script. The GO
 * lines split the single Execute.Sql text into separate batches.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 3080 places this migration between 3079 and 3081 in FluentMigrator's ordering. Once
    /// it is applied, the runner records the number and does not run Up again on that database.
    /// </summary>
    [Migration(3080, "#3043. Device Local Users - Optimization. Part 1.")]
    public class Migration3080 : Migration
    {
        /// <summary>
        /// The column drops run before the procedures are recreated. Every CREATE PROCEDURE follows
        /// a GO because SQL Server requires it to begin its own batch. The QUOTED_IDENTIFIER OFF
        /// setting is stored with each procedure, so double quotes inside them delimit strings.
        /// UpdateDeviceLocalUser overwrites every column but Id and DeviceId, whereas the group and
        /// membership updates also overwrite DeviceId. GetDeviceLocalGroupsForUser joins
        /// memberships to groups on DeviceId and GroupSID. It matches a membership row by UserSID
        /// when the row has one, and by UserName only when its UserSID is null. DISTINCT lists a
        /// group once even when several membership rows reach it.
        /// </summary>
        public override void Up()
        {
            // GetDeviceLocalUsers returns two result sets: the count of matching rows, then one
            // sorted page. @FilterValue is passed to LIKE as a parameter, so any wildcards come
            // from the caller. Without @FilterColumn, it is tried against Name, Caption,
            // Description, Domain, FullName and Status. @SortColumn is reduced to a bare name and
            // checked against DeviceLocalUser's columns, so 'u.[FullName] DESC' becomes
            // u.[FullName] DESC, and an empty or unknown name falls back to Name. StartRow 20 with
            // MaximumRows 10 yields rows 21 to 30. The final SELECT sorts again because joining to
            // @Items does not keep the order.
            Execute.Sql(@"IF EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'LocalAccount' AND Object_ID = Object_ID(N'dbo.DeviceLocalUser'))
BEGIN
	ALTER TABLE [dbo].[DeviceLocalUser]
	DROP COLUMN LocalAccount
END

IF EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'SIDType' AND Object_ID = Object_ID(N'dbo.DeviceLocalUser'))
BEGIN
	ALTER TABLE [dbo].[DeviceLocalUser]
	DROP COLUMN SIDType
END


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

	DECLARE @sortDirection nvarchar(4)
	SET @sortDirection = 'ASC'
	SET @SortColumn = LTRIM(RTRIM(ISNULL(@SortColumn, '')))

	IF @SortColumn LIKE '% DESC'
	BEGIN
		SET @sortDirection = 'DESC'
		SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
	END
	ELSE IF @SortColumn LIKE '% ASC'
	BEGIN
		SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
	END

	IF @SortColumn LIKE 'u.%'
		SET @SortColumn = SUBSTRING(@SortColumn, 3, 300)

	SET @SortColumn = REPLACE(REPLACE(@SortColumn, '[', ''), ']', '')

	IF (@SortColumn = '' OR NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = @SortColumn AND Object_ID = Object_ID(N'dbo.DeviceLocalUser')))
	BEGIN
		SET @SortColumn = 'Name'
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
	@Lockout bit,
	@PasswordChangeable bit,
	@PasswordExpires bit,
	@PasswordRequired bit,
	@PasswordExpired bit,
	@LastLogin datetime,
	@LastPasswordSet datetime,
	@SID nvarchar(512),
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
           ,[Lockout]
           ,[PasswordChangeable]
           ,[PasswordExpires]
           ,[PasswordRequired]
		   ,[PasswordExpired]
		   ,[LastLogin]
		   ,[LastPasswordSet]
           ,[SID]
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
			@Lockout,
			@PasswordChangeable,
			@PasswordExpires,
			@PasswordRequired,
			@PasswordExpired,
		    @LastLogin,
		    @LastPasswordSet,
			@SID,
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
	@Lockout bit,
	@PasswordChangeable bit,
	@PasswordExpires bit,
	@PasswordRequired bit,
	@PasswordExpired bit,
	@LastLogin datetime,
	@LastPasswordSet datetime,
	@SID nvarchar(512),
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
     WHERE [Id] = @Id
END
GO


IF EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'LocalAccount' AND Object_ID = Object_ID(N'dbo.DeviceLocalGroup'))
BEGIN
	ALTER TABLE [dbo].[DeviceLocalGroup]
	DROP COLUMN LocalAccount
END

IF EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'SIDType' AND Object_ID = Object_ID(N'dbo.DeviceLocalGroup'))
BEGIN
	ALTER TABLE [dbo].[DeviceLocalGroup]
	DROP COLUMN SIDType
END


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
		  ,[SID]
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
		  ,g.[SID]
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
	@SID nvarchar(512),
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
           ,[SID]
           ,[Status]
           ,[LastUpdate])
     VALUES
           (@DeviceId,
			@Name,
			@Caption,
			@Description,
			@Domain,
			@InstallDate,
			@SID,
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
	@SID nvarchar(512),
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
           ,[SID] = @SID
           ,[Status] = @Status
           ,[LastUpdate] = @LastUpdate
     WHERE [Id] = @Id
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDeviceLocalUserMemberOf')
DROP PROCEDURE [dbo].[GetDeviceLocalUserMemberOf]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetDeviceLocalUserMemberOf]
(
	@DeviceId int
)
AS
BEGIN
	SELECT [Id]
		,[DeviceId]
		,[UserSID]
		,[UserName]
		,[GroupSID]
		,[GroupName]
		,[LastUpdate]
	FROM [dbo].[DeviceLocalUserMemberOf]
	WHERE [DeviceId] = @DeviceId
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateDeviceLocalUserMemberOf')
DROP PROCEDURE [dbo].[UpdateDeviceLocalUserMemberOf]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[UpdateDeviceLocalUserMemberOf]
(
	@Id uniqueidentifier,
	@DeviceId int,
	@UserSID nvarchar(512),
	@UserName nvarchar(512),
	@GroupSID nvarchar(512),
	@GroupName nvarchar(512),
	@LastUpdate datetime
)
AS
BEGIN
	UPDATE [dbo].[DeviceLocalUserMemberOf]
	SET [DeviceId] = @DeviceId
           ,[UserSID] = @UserSID
           ,[UserName] = @UserName
           ,[GroupSID] = @GroupSID
           ,[GroupName] = @GroupName
           ,[LastUpdate] = @LastUpdate
     WHERE [Id] = @Id
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteDeviceLocalUserMemberOf')
DROP PROCEDURE [dbo].[DeleteDeviceLocalUserMemberOf]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[DeleteDeviceLocalUserMemberOf]
(
	@Id uniqueidentifier
)
AS
BEGIN
	DELETE FROM [dbo].[DeviceLocalUserMemberOf]
    WHERE [Id] = @Id
END
GO
");
        }

        /// <summary>
        /// Calling Down throws, so the migrator does not restore the dropped LocalAccount and
        /// SIDType columns or the earlier procedures.
        /// </summary>
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
