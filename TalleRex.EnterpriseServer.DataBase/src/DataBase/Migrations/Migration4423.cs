/*
 * Adds a Loaded bit column to DeviceLocalUser and rewrites the four stored procedures that read
 * and write that table so they carry the new column. The whole change is one T-SQL script that Up
 * passes to Execute.Sql. The column is created first, in its own batch, because the procedures
 * after it reference it and each ALTER PROCEDURE has to start a batch of its own. The paged list
 * procedure builds its query as dynamic SQL. The single-row get, insert and update procedures stay
 * static and just gain the Loaded column or parameter.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    using System;

    using FluentMigrator;

    /// <summary>
    /// FluentMigrator runs migrations in order of this version number and records the ones it has
    /// applied, so Up runs once per database. In the list result, IsOnline is 1 when DeviceUsers
    /// has a row for the same device whose Name equals the local user's Caption and whose
    /// LastHeartbeat is within seven minutes of the server's current time.
    /// </summary>
    [Migration(4423, "#12387: Refactor Device Users and get it from OS functions")]
    public class Migration4423 : Migration
    {
        /// <summary>
        /// A sys.columns check guards the ALTER TABLE, so running the script again does not fail.
        /// Because the column is NOT NULL with a default, rows already in the table are filled with
        /// 1. In GetDeviceLocalUsers the filter value is used as a LIKE pattern exactly as given,
        /// so any wildcards have to come from the caller. With no filter column, the value is
        /// matched against Name, Caption, Description, Domain, FullName and Status. Each of these
        /// is wrapped in ISNULL, so a null column compares as an empty string.
        /// </summary>
        public override void Up()
        {
            // The sort string is normalised before use: a trailing ASC or DESC is split off, then
            // a u. prefix and square brackets are removed, and the name is quoted again. For
            // example, 'u.[LastLogin] desc' gives direction DESC, then '[LastLogin]', then
            // 'LastLogin', and finally 'u.[LastLogin] DESC'. An empty value falls back to u.Name
            // ASC. Paging numbers the filtered rows with ROW_NUMBER and keeps rows StartRow+1
            // through StartRow+MaximumRows, so StartRow 20 with MaximumRows 10 returns rows 21 to
            // 30. Two result sets come back: the total count first, then the page, sorted again in
            // the final ORDER BY.
            Execute.Sql(@"
IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'Loaded' AND Object_ID = Object_ID(N'dbo.DeviceLocalUser'))
BEGIN
	ALTER TABLE [dbo].[DeviceLocalUser]	ADD Loaded bit not null DEFAULT (1);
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

	DECLARE @sortDirection nvarchar(4)
	SET @sortDirection = 'ASC'
	SET @SortColumn = LTRIM(RTRIM(@SortColumn))
	IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
	BEGIN
		SET @sortDirection = 'DESC'
		SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
	END
	ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
	BEGIN
		SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
	END
	IF UPPER(LEFT(@SortColumn, 2)) = 'U.'
	BEGIN
		SET @SortColumn = SUBSTRING(@SortColumn, 3, LEN(@SortColumn))
	END
	IF LEFT(@SortColumn, 1) = '[' AND RIGHT(@SortColumn, 1) = ']' AND LEN(@SortColumn) > 2
	BEGIN
		SET @SortColumn = SUBSTRING(@SortColumn, 2, LEN(@SortColumn) - 2)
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
          ,u.[Loaded]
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
        ,[Loaded]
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
	@LocalAccount bit,
	@Loaded bit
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
		   ,[LocalAccount]
           ,[Loaded])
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
			@LocalAccount,
            @Loaded)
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
	@LocalAccount bit,
    @Loaded bit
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
           ,[Loaded] = @Loaded
     WHERE [Id] = @Id
END
GO

");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
