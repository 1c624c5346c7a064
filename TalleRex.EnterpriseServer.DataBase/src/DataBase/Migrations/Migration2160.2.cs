/*
 * Stores password descriptions and password log comments encrypted. AddPassword and UpdatePassword
 * encrypt Description, AddPasswordsLog encrypts Comment, and GetPasswordById, GetPasswordsPaged
 * and GetPasswordsLogPaged decrypt them on read. AddPassword parses the tag XML and writes one
 * TaggedItems row per TagItemModel element, linked to the new password with the given
 * LinkedItemType, then returns the new id as a result set. GetPasswordById reads tags through a
 * left join on LinkedItemType 2. It therefore returns one row per tag, or a single row with NULL
 * tag columns when the password has none.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// Migration 2160 adds ObjectName and Version to Passwords, backfills ObjectName, and alters
    /// the password and password log procedures to encrypt and decrypt through the CYNEDEX key.
    /// </summary>
    [Migration(2160, "#1409 AzureKeyValult: Improvements")]
    public class Migration2160 : Migration
    {
        /// <summary>
        /// Columns are added only when absent, so the script can run again. The backfill touches
        /// only rows whose ObjectName is NULL. For id 7 the name is built as 'cynedex-password-7', and
        /// the plain name is kept when decryption yields NULL. Reads and writes wrap values in
        /// ISNULL(decrypt or encrypt(x), x), so a NULL result from the function falls back to the
        /// raw value. GetPasswordsPaged and GetPasswordsLogPaged check the sort and filter column
        /// names before splicing them into dynamic SQL, take rows StartRow+1 through
        /// StartRow+MaximumRows, and return the total count first. The tag filter applies only when
        /// both TagType and TagTypeId are above -1.
        /// </summary>
        public override void Up()
        {
            // In AddPassword the WITH columns name child elements without @, and an explicit
            // pattern overrides the attribute mapping of flag 1, so Id, TagTypeInt and Text are
            // read from elements. A UserId of 0 lists every user's passwords, and a PasswordId of
            // 0 lists every log entry. GetPasswordsPaged prefixes a filter column with N.; with no
            // filter column, the value is matched against the decrypted Description, or the
            // decrypted Comment in the log procedure. The last SELECT repeats the ORDER BY because
            // joining @Items does not keep row order. The inner join to UsersDecrypted drops rows
            // whose user is absent there.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'ObjectName' AND [object_id] = OBJECT_ID(N'Passwords'))
	BEGIN
		ALTER TABLE [dbo].[Passwords] ADD [ObjectName] nvarchar(512) NULL
	END
GO

IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'Version' AND [object_id] = OBJECT_ID(N'Passwords'))
	BEGIN
		ALTER TABLE [dbo].[Passwords] ADD [Version] nvarchar(512) NULL
	END
GO

exec dbo.OpenCYNEDEXKey;
UPDATE Passwords set ObjectName = ISNULL(dbo.CYNEDEXDecryptString('cynedex-password-' + cast(Id as varchar(5))), 'cynedex-password-' + cast(Id as varchar(5))) WHERE ObjectName IS NULL;
exec dbo.CloseCYNEDEXKey;
GO

ALTER PROCEDURE [dbo].[GetPasswordById]	
(
	@Id int
)
AS
BEGIN
	exec dbo.OpenCYNEDEXKey;
 	 SELECT
	 n.ID,
	 n.CreatedDate,
	 n.IsPrivate,
	 ISNULL(dbo.CYNEDEXDecryptString(n.Description), n.Description) as Description,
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
	 N.UpdatedBy,
	 ISNULL(dbo.CYNEDEXDecryptString(ObjectName), ObjectName) as ObjectName
	 FROM [dbo].[Passwords] n
	 LEFT OUTER JOIN [dbo].[TaggedItems] ti
	 ON n.ID = ti.LinkedItemId AND ti.LinkedItemType = 2
	 INNER JOIN UsersDecrypted U 
	 ON U.UserID = n.UserId
	 WHERE n.ID = @Id
	 exec dbo.CloseCYNEDEXKey;
END
GO

ALTER PROCEDURE [dbo].[UpdatePassword]	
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
		  ,[Description] = ISNULL(dbo.CYNEDEXEncryptString(@Description), @Description)
		  ,[CreatedDate] = @CreatedDate
		  ,[UpdatedDate] = @UpdatedDate
		  ,[IsPrivate] = @IsPrivate
		  ,[UpdatedBy] = @UpdatedBy
	 WHERE ID = @Id
END
GO

ALTER PROCEDURE [dbo].[AddPassword]	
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
           (@UserId,ISNULL(dbo.CYNEDEXEncryptString(@Description), @Description),@CreatedDate,@IsPrivate,@UpdatedDate,@CreatedBy,@UpdatedBy)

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

ALTER PROCEDURE [dbo].[GetPasswordsPaged]	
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
DECLARE @OrderSortColumn nvarchar(50)
SET @condition = '(@UserId = 0 OR N.UserId = @UserId)'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND N.' + @FilterColumn + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(ISNULL(dbo.CYNEDEXDecryptString(N.Description), N.Description) LIKE @FilterValue )'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'N.CreatedDate DESC'

SET @OrderSortColumn = @SortColumn

DECLARE @SortName nvarchar(50) = RTRIM(@SortColumn)
IF @SortName LIKE '% ASC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 4))
ELSE IF @SortName LIKE '% DESC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 5))
IF @SortName LIKE '%[^A-Za-z0-9_.]%' OR @FilterColumn LIKE '%[^A-Za-z0-9_.]%'
BEGIN
	RAISERROR('Invalid filter or sort column', 16, 1)
	EXEC CloseCYNEDEXKey
	RETURN
END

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
	ISNULL(dbo.CYNEDEXDecryptString(N.Description), N.Description) as Description,
	N.CreatedDate,
	N.IsPrivate,
	N.UpdatedDate,
	U.Username,
	N.CreatedBy,
	N.UpdatedBy
' +	@fromSql +'
	JOIN @Items I ON I.ID = N.ID
	ORDER BY N.' + @SortColumn

print @sql
	
exec sp_executesql @sql, N'@UserId int, @StartRow int, @MaximumRows int, @TagType int, @TagTypeId int, @FilterValue nvarchar(50)',
@UserId, @StartRow, @MaximumRows, @TagType, @TagTypeId, @FilterValue

EXEC CloseCYNEDEXKey
END
GO

exec dbo.OpenCYNEDEXKey;
UPDATE Passwords set ObjectName = ISNULL(dbo.CYNEDEXDecryptString('cynedex-password-' + cast(Id as varchar(5))), 'cynedex-password-' + cast(Id as varchar(5))) WHERE ObjectName IS NULL;
exec dbo.CloseCYNEDEXKey;
GO

ALTER PROCEDURE [dbo].[GetPasswordsLogPaged]	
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
DECLARE @OrderSortColumn nvarchar(50)
SET @condition = '(@PasswordId = 0 OR N.PasswordId = @PasswordId)'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(ISNULL(dbo.CYNEDEXDecryptString(N.Comment), N.Comment) LIKE @FilterValue )'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'N.CreatedDate DESC'

SET @OrderSortColumn = @SortColumn

DECLARE @SortName nvarchar(50) = RTRIM(@SortColumn)
IF @SortName LIKE '% ASC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 4))
ELSE IF @SortName LIKE '% DESC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 5))
IF @SortName LIKE '%[^A-Za-z0-9_.]%' OR @FilterColumn LIKE '%[^A-Za-z0-9_.]%'
BEGIN
	RAISERROR('Invalid filter or sort column', 16, 1)
	EXEC CloseCYNEDEXKey
	RETURN
END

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
	ISNULL(dbo.CYNEDEXDecryptString(N.Comment), N.Comment) as Comment,
	U.Username
' +	@fromSql +'
	JOIN @Items I ON I.ID = N.ID
	ORDER BY ' + @SortColumn

print @sql
	
exec sp_executesql @sql, N'@PasswordId int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
@PasswordId, @StartRow, @MaximumRows, @FilterValue

EXEC CloseCYNEDEXKey
END
GO

ALTER PROCEDURE [dbo].[AddPasswordsLog]	
(	
	@UserId int,
	@PasswordId int,
	@CreatedDate datetime,
	@Comment nvarchar(max)
)
AS
BEGIN	
	exec dbo.OpenCYNEDEXKey;
	INSERT INTO [dbo].[PasswordsLog]
			   ([PasswordId],[UserId],[CreatedDate],[Comment])
		 VALUES
			   (@PasswordId,@UserId,@CreatedDate,ISNULL(dbo.CYNEDEXEncryptString(@Comment), @Comment));
	exec dbo.CloseCYNEDEXKey;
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
