/*
 * Creates the Passwords and PasswordsLog tables and the stored procedures that page, read, add,
 * update and delete their rows, all in one SQL script. The tables are created only when they are
 * absent. Each procedure is dropped if it exists and then created again, so the script can run
 * over an existing schema. The two paged procedures build query text and run it through
 * sp_executesql with user values bound as parameters, returning a total count and then one page of
 * rows. PasswordsLog points at Passwords through a foreign key, which fixes the order of the
 * deletes in DeletePassword.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order and records 2152 once Up
    /// succeeds, so this script runs once per database; the text after the number is only a
    /// description. The existence checks still let the script be run by hand a second time without
    /// error.
    /// </summary>
    [Migration(2152L, "#860 Password Manager in Azure Key Vault")]
    public class Migration2152 : Migration
    {
        /// <summary>
        /// Down is empty, so migrating down past 2152 undoes nothing: both tables, their rows and
        /// all seven procedures stay in place.
        /// </summary>
        public override void Down()
        {
        }

        public override void Up()
        {
            // Both paged procedures strip a trailing ASC or DESC from @SortColumn and bracket the
            // rest with QUOTENAME, so 'UpdatedDate asc' becomes [UpdatedDate] ASC; an empty sort
            // falls back to CreatedDate DESC. In GetPasswordsLogPaged the default 'N.CreatedDate
            // DESC' keeps its alias as [N].[CreatedDate] DESC, and a @PasswordId of 0 lists log
            // rows for all passwords. DeletePassword removes tag, access and log rows before the
            // Passwords row, because the log foreign key blocks deleting a password that is still
            // referenced. AddPassword takes the new ID from SCOPE_IDENTITY, inserts one
            // TaggedItems row per TagItemModel node in the XML, and finally selects that ID.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'Passwords')
BEGIN
	CREATE TABLE [dbo].[Passwords](
		[ID] [int] PRIMARY KEY IDENTITY(1,1) NOT NULL,
		[UserId] [int] NOT NULL,
		[Description] [nvarchar](max) NOT NULL,
		[CreatedDate] [datetime] NOT NULL,
		[UpdatedDate] [datetime] NOT NULL,
		[IsPrivate] [bit] NOT NULL,
		[UpdatedBy] [int] NOT NULL DEFAULT(1),
		[CreatedBy] [int] NOT NULL DEFAULT(1)
	);
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'PasswordsLog')
BEGIN
    CREATE TABLE [dbo].[PasswordsLog](
	    [ID] [int] PRIMARY KEY IDENTITY(1,1) NOT NULL,
	    [PasswordId] [int] NOT NULL,
	    [UserId] [int] NOT NULL,
	    [CreatedDate] [datetime] NOT NULL,
	    [Comment] [nvarchar](max) NOT NULL,
	    FOREIGN KEY ([PasswordId]) REFERENCES [dbo].[Passwords] ([ID])
    )
END
GO

IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'GetPasswordsPaged')
DROP PROCEDURE dbo.GetPasswordsPaged
GO

CREATE PROCEDURE [dbo].[GetPasswordsPaged]	
(
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@UserId int,
	@TagType int,
	@TagTypeId int
)
AS
BEGIN
EXEC OpenCYNEDEXKey

DECLARE @condition nvarchar(700)
DECLARE @OrderSortColumn nvarchar(300)
DECLARE @SortDirection nvarchar(5) = ''
SET @condition = '(@UserId = 0 OR N.UserId = @UserId)'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND N.' + QUOTENAME(@FilterColumn) + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(dbo.NewFieldDecrypt(N.Description) LIKE @FilterValue )'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'CreatedDate DESC'

SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
BEGIN
	SET @SortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
BEGIN
	SET @SortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END

SET @OrderSortColumn = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM Passwords N
INNER JOIN UsersDecrypted AS U ON U.UserID = N.UserId '

IF @TagType > -1 AND @TagTypeId > -1
BEGIN
	SET @condition = @condition + ' AND TagType = @TagType AND TagTypeId = @TagTypeId'
	SET @fromSql = @fromSql + ' INNER JOIN TaggedItems AS ti ON N.ID = ti.LinkedItemId AND ti.LinkedItemType = 2 AND ti.TagType=@TagType ' 
END

DECLARE @sql nvarchar(3500)

set @sql = '
SELECT COUNT(N.ID) ' + @fromSql + ' WHERE ' + @condition + '

DECLARE @Items AS TABLE
(
	ID int
);

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY N.' + @OrderSortColumn + ') as Row, N.ID '
	+ @fromSql + ' WHERE ' + @condition + '
)

INSERT INTO @Items
SELECT ID FROM TempItems
WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

SELECT 
	N.ID,
	N.UserId,
	dbo.NewFieldDecrypt(N.Description) as Description,
	N.CreatedDate,
	N.IsPrivate,
	N.UpdatedDate,
	U.Username,
	N.CreatedBy,
	N.UpdatedBy
' +	@fromSql +'
	JOIN @Items I ON I.ID = N.ID
	ORDER BY N.' + @OrderSortColumn

print @sql
	
exec sp_executesql @sql, N'@UserId int, @StartRow int, @MaximumRows int, @TagType int, @TagTypeId int, @FilterValue nvarchar(50)',
@UserId, @StartRow, @MaximumRows, @TagType, @TagTypeId, @FilterValue

EXEC CloseCYNEDEXKey
END
GO


IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'GetPasswordsLogPaged')
DROP PROCEDURE dbo.GetPasswordsLogPaged
GO

CREATE PROCEDURE [dbo].[GetPasswordsLogPaged]	
(
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@PasswordId int
)
AS
BEGIN
EXEC OpenCYNEDEXKey

DECLARE @condition nvarchar(700)
DECLARE @OrderSortColumn nvarchar(300)
DECLARE @SortDirection nvarchar(5) = ''
SET @condition = '(@PasswordId = 0 OR N.PasswordId = @PasswordId)'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@FilterColumn, 1)) + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(N.Comment LIKE @FilterValue )'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'N.CreatedDate DESC'

SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
BEGIN
	SET @SortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
BEGIN
	SET @SortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END

SET @OrderSortColumn = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM PasswordsLog N
INNER JOIN UsersDecrypted AS U ON U.UserID = N.UserId'

DECLARE @sql nvarchar(3500)

set @sql = '
SELECT COUNT(N.ID) ' + @fromSql + ' WHERE ' + @condition + '

DECLARE @Items AS TABLE
(
	ID int
);

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @OrderSortColumn + ') as Row, N.ID '
	+ @fromSql + ' WHERE ' + @condition + '
)

INSERT INTO @Items
SELECT ID FROM TempItems
WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

SELECT 
	N.ID,
	N.UserId,
	N.PasswordId,
	N.CreatedDate,
	N.Comment,
	U.Username
' +	@fromSql +'
	JOIN @Items I ON I.ID = N.ID
	ORDER BY ' + @OrderSortColumn

print @sql
	
exec sp_executesql @sql, N'@PasswordId int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
@PasswordId, @StartRow, @MaximumRows, @FilterValue

EXEC CloseCYNEDEXKey
END
GO

IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'GetPasswordById')
DROP PROCEDURE dbo.GetPasswordById
GO

CREATE PROCEDURE [dbo].[GetPasswordById]	
(
	@Id int
)
AS
BEGIN
 	 SELECT
	 n.ID,
	 n.CreatedDate,
	 n.IsPrivate,
	 n.Description,
	 n.UserId,
	 n.UpdatedDate,
	 ti.ID as 'TaggedItemId',
	 ti.LinkedItemId,
	 ti.LinkedItemType as 'LinkedItemTypeInt',
	 ti.TagType as 'TagTypeInt',
	 ti.TagTypeId,
	 ti.TagTypeName,
	 U.username,
	 N.CreatedBy,
	 N.UpdatedBy
	 FROM [dbo].[Passwords] n
	 LEFT OUTER JOIN [dbo].[TaggedItems] ti
	 ON n.ID = ti.LinkedItemId AND ti.LinkedItemType = 2
	 INNER JOIN UsersDecrypted U 
	 ON U.UserID = n.UserId
	 WHERE n.ID = @Id
END
GO

IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'UpdatePassword')
DROP PROCEDURE dbo.UpdatePassword
GO

CREATE PROCEDURE [dbo].[UpdatePassword]	
(
	@Id int,
	@IsPrivate bit,
	@UserId int,	
	@Description nvarchar(max),
	@CreatedDate datetime,
	@UpdatedDate datetime,
	@UpdatedBy int
)
AS
BEGIN
	UPDATE [dbo].[Passwords]
	   SET [UserId] = @UserId
		  ,[Description] = @Description
		  ,[CreatedDate] = @CreatedDate
		  ,[UpdatedDate] = @UpdatedDate
		  ,[IsPrivate] = @IsPrivate
		  ,[UpdatedBy] = @UpdatedBy
	 WHERE ID = @Id
END
GO

IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'DeletePassword')
DROP PROCEDURE dbo.DeletePassword
GO
CREATE PROCEDURE [dbo].[DeletePassword]	
(
	@Id int
)
AS
BEGIN
 	 DELETE FROM [dbo].[TaggedItems]
	 WHERE LinkedItemId = @Id
	 AND LinkedItemType = 2 

	 DELETE FROM [dbo].[AccessItems]
	 WHERE LinkedItemId = @Id
	 AND LinkedItemType = 2 

	 DELETE FROM [dbo].[PasswordsLog]
	 WHERE PasswordId = @Id
	 
	 DELETE FROM [dbo].[Passwords]
	 WHERE ID = @Id
END
GO

IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'AddPassword')
DROP PROCEDURE dbo.AddPassword
GO
CREATE PROCEDURE [dbo].[AddPassword]	
(
	@Description nvarchar(max),	
	@IsPrivate bit,
	@UserId int,	
	@LinkedTypesXml ntext,
	@LinkedItemType int,
	@CreatedDate datetime,
	@UpdatedDate datetime,
	@CreatedBy int,
	@UpdatedBy int
)
AS
BEGIN
 	DECLARE @Passwordid int
	DECLARE @idoc int
	INSERT INTO [dbo].[Passwords]
           ([UserId],[Description],[CreatedDate],[IsPrivate],[UpdatedDate],[CreatedBy],[UpdatedBy])
    VALUES
           (@UserId,@Description,@CreatedDate,@IsPrivate,@UpdatedDate,@CreatedBy,@UpdatedBy)

	SELECT @Passwordid = SCOPE_IDENTITY()
	EXEC sp_xml_preparedocument @idoc OUTPUT, @LinkedTypesXml
	
	INSERT INTO [dbo].[TaggedItems]
           ([UserId]
           ,[TagType]
           ,[TagTypeId]
           ,[LinkedItemType]
           ,[LinkedItemId]
           ,[CreatedDate]
		   ,[TagTypeName])    
	 SELECT  @UserId,
	 tim.TagTypeInt,
	 tim.TagTypeId,
	 @LinkedItemType,
	 @Passwordid,
	 @CreatedDate,
	 tim.Text
	 FROM OPENXML(@idoc, '/ArrayOfTagItemModel/TagItemModel',1) WITH
	(
		TagTypeId int 'Id',
		TagTypeInt int 'TagTypeInt',
		[Text] nvarchar(100) 'Text'
	) as tim

	SELECT @Passwordid
END
GO


IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'AddPasswordsLog')
DROP PROCEDURE dbo.AddPasswordsLog
GO
CREATE PROCEDURE [dbo].[AddPasswordsLog]	
(	
	@UserId int,
	@PasswordId int,
	@CreatedDate datetime,
	@Comment nvarchar(max)
)
AS
BEGIN	
	INSERT INTO [dbo].[PasswordsLog]
			   ([PasswordId],[UserId],[CreatedDate],[Comment])
		 VALUES
			   (@PasswordId,@UserId,@CreatedDate,@Comment)
END
GO
");
        }
    }
}
