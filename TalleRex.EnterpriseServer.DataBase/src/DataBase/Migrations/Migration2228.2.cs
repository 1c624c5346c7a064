/*
 * Creates SQL Server storage for certificate records in one FluentMigrator migration: certificate,
 * log and history tables, plus stored procedures that page, fetch, add, update, log and delete
 * them. The whole change is a single T-SQL script handed from Up to Execute.Sql. In that script
 * each GO marks a batch boundary, and later ALTER PROCEDURE statements replace earlier ones, so
 * only the last definition of each procedure remains. Description, Comment and Version values go
 * through the CYNEDEX encrypt or decrypt functions, keeping the raw value when the function yields
 * NULL. The paged, lookup, log and update procedures call OpenCYNEDEXKey and CloseCYNEDEXKey
 * around that work.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
 /// <summary>
 /// ' Certificates
 /// </summary>
 [Migration(2228, "#1701 500 error on the")]
    public class Migration2228 : Migration
    {
        /// <summary>
        /// Tables and columns are created only when sys.tables or sys.columns shows them missing,
        /// and each procedure is dropped before CREATE or changed with ALTER, so the script can run
        /// where parts already exist. Order matters here. Certificates must exist before
        /// CertificatesLog and CertificatesHistory reference it by foreign key. ObjectName, Version
        /// and DeletedAt must be added before the procedures using them are altered.
        /// DeleteCertificate removes log and history rows before the certificate row, so those
        /// foreign keys do not block the delete.
        /// </summary>
        public override void Up()
        {
			// The final GetCertificatesPaged splits a sort such as 'N.CreatedDate DESC' into
			// direction ' DESC' and name 'CreatedDate'. It accepts the name only if sys.columns
			// lists it on Certificates, then runs dynamic SQL returning two result sets: the
			// matching count, then one page (StartRow 20 with MaximumRows 10 gives row numbers 21
			// to 30). The final UpdateCertificate UNIONs the stored row with the new values.
			// Because UNION drops duplicates, a count above 1 means something changed, and only
			// then is the old row copied to CertificatesHistory and overwritten. A missing Id
			// yields one row, so nothing happens.
			Execute.Sql(
				@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'Certificates')
BEGIN
	CREATE TABLE [dbo].[Certificates](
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

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'CertificatesLog')
BEGIN
    CREATE TABLE [dbo].[CertificatesLog](
	    [ID] [int] PRIMARY KEY IDENTITY(1,1) NOT NULL,
	    [CertificateId] [int] NOT NULL,
	    [UserId] [int] NOT NULL,
	    [CreatedDate] [datetime] NOT NULL,
	    [Comment] [nvarchar](max) NOT NULL,
	    FOREIGN KEY ([CertificateId]) REFERENCES [dbo].[Certificates] ([ID])
    )
END
GO

IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'GetCertificatesPaged')
DROP PROCEDURE dbo.GetCertificatesPaged
GO

CREATE PROCEDURE [dbo].[GetCertificatesPaged]	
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
		SET @condition = @condition + ' AND N.' + QUOTENAME(@FilterColumn) + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(dbo.NewFieldDecrypt(N.Description) LIKE @FilterValue )'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'N.CreatedDate DESC'

DECLARE @SortDirection nvarchar(5) = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
	SET @SortDirection = ' DESC'
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
	SET @SortDirection = ' ASC'
SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - LEN(@SortDirection)))

DECLARE @SortColumnName sysname
SELECT @SortColumnName = name FROM sys.columns
WHERE [object_id] = OBJECT_ID(N'Certificates') AND name = PARSENAME(@SortColumn, 1)

IF @SortColumnName IS NULL
BEGIN
	EXEC CloseCYNEDEXKey
	RAISERROR('Unknown sort column', 16, 1)
	RETURN
END

SET @SortColumn = @SortColumnName + @SortDirection

SET @OrderSortColumn = @SortColumn

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM Certificates N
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
	ORDER BY N.' + @SortColumn

print @sql
	
exec sp_executesql @sql, N'@UserId int, @StartRow int, @MaximumRows int, @TagType int, @TagTypeId int, @FilterValue nvarchar(50)',
@UserId, @StartRow, @MaximumRows, @TagType, @TagTypeId, @FilterValue

EXEC CloseCYNEDEXKey
END
GO


IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'GetCertificatesLogPaged')
DROP PROCEDURE dbo.GetCertificatesLogPaged
GO

CREATE PROCEDURE [dbo].[GetCertificatesLogPaged]	
(
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@CertificateId int
)
AS
BEGIN
EXEC OpenCYNEDEXKey

DECLARE @condition nvarchar(700)
DECLARE @OrderSortColumn nvarchar(50)
SET @condition = '(@CertificateId = 0 OR N.CertificateId = @CertificateId)'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@FilterColumn, 1)) + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(N.Comment LIKE @FilterValue )'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'N.CreatedDate DESC'

DECLARE @SortDirection nvarchar(5) = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
	SET @SortDirection = ' DESC'
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
	SET @SortDirection = ' ASC'
SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - LEN(@SortDirection)))

DECLARE @SortColumnName sysname
DECLARE @SortColumnAlias sysname = PARSENAME(@SortColumn, 2)
SELECT @SortColumnName = name FROM sys.columns
WHERE [object_id] IN (OBJECT_ID(N'CertificatesLog'), OBJECT_ID(N'UsersDecrypted')) AND name = PARSENAME(@SortColumn, 1)

IF @SortColumnName IS NULL OR PARSENAME(@SortColumn, 3) IS NOT NULL OR (@SortColumnAlias IS NOT NULL AND @SortColumnAlias NOT IN ('N', 'U'))
BEGIN
	EXEC CloseCYNEDEXKey
	RAISERROR('Unknown sort column', 16, 1)
	RETURN
END

SET @SortColumn = ISNULL(@SortColumnAlias + '.', '') + @SortColumnName + @SortDirection

SET @OrderSortColumn = @SortColumn

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM CertificatesLog N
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
	N.CertificateId,
	N.CreatedDate,
	N.Comment,
	U.Username
' +	@fromSql +'
	JOIN @Items I ON I.ID = N.ID
	ORDER BY ' + @SortColumn

print @sql
	
exec sp_executesql @sql, N'@CertificateId int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
@CertificateId, @StartRow, @MaximumRows, @FilterValue

EXEC CloseCYNEDEXKey
END
GO

IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'GetCertificateById')
DROP PROCEDURE dbo.GetCertificateById
GO

CREATE PROCEDURE [dbo].[GetCertificateById]	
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
	 FROM [dbo].[Certificates] n
	 LEFT OUTER JOIN [dbo].[TaggedItems] ti
	 ON n.ID = ti.LinkedItemId
	 INNER JOIN UsersDecrypted U 
	 ON U.UserID = n.UserId
	 WHERE n.ID = @Id
END
GO

IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'UpdateCertificate')
DROP PROCEDURE dbo.UpdateCertificate
GO

CREATE PROCEDURE [dbo].[UpdateCertificate]	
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
	UPDATE [dbo].[Certificates]
	   SET [UserId] = @UserId
		  ,[Description] = @Description
		  ,[CreatedDate] = @CreatedDate
		  ,[UpdatedDate] = @UpdatedDate
		  ,[IsPrivate] = @IsPrivate
		  ,[UpdatedBy] = @UpdatedBy
	 WHERE ID = @Id
END
GO

IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'DeleteCertificate')
DROP PROCEDURE dbo.DeleteCertificate
GO
CREATE PROCEDURE [dbo].[DeleteCertificate]	
(
	@Id int
)
AS
BEGIN
 	 DELETE FROM [dbo].[TaggedItems]
	 WHERE LinkedItemId = @Id
	 AND LinkedItemType = 1 

	 DELETE FROM [dbo].[AccessItems]
	 WHERE LinkedItemId = @Id
	 AND LinkedItemType = 1 

	 DELETE FROM [dbo].[CertificatesLog]
	 WHERE CertificateId = @Id
	 
	 DELETE FROM [dbo].[Certificates]
	 WHERE ID = @Id
END
GO

IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'AddCertificate')
DROP PROCEDURE dbo.AddCertificate
GO
CREATE PROCEDURE [dbo].[AddCertificate]	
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
 	DECLARE @Certificateid int
	DECLARE @idoc int
	INSERT INTO [dbo].[Certificates]
           ([UserId],[Description],[CreatedDate],[IsPrivate],[UpdatedDate],[CreatedBy],[UpdatedBy])
    VALUES
           (@UserId,@Description,@CreatedDate,@IsPrivate,@UpdatedDate,@CreatedBy,@UpdatedBy)

	SELECT @Certificateid = SCOPE_IDENTITY()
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
	 @Certificateid,
	 @CreatedDate,
	 tim.Text
	 FROM OPENXML(@idoc, '/ArrayOfTagItemModel/TagItemModel',1) WITH
	(
		TagTypeId int 'Id',
		TagTypeInt int 'TagTypeInt',
		[Text] nvarchar(100) 'Text'
	) as tim

	SELECT @Certificateid
END
GO


IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'AddCertificatesLog')
DROP PROCEDURE dbo.AddCertificatesLog
GO
CREATE PROCEDURE [dbo].[AddCertificatesLog]	
(	
	@UserId int,
	@CertificateId int,
	@CreatedDate datetime,
	@Comment nvarchar(max)
)
AS
BEGIN	
	INSERT INTO [dbo].[CertificatesLog]
			   ([CertificateId],[UserId],[CreatedDate],[Comment])
		 VALUES
			   (@CertificateId,@UserId,@CreatedDate,@Comment)
END
GO

IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'ObjectName' AND [object_id] = OBJECT_ID(N'Certificates'))
	BEGIN
		ALTER TABLE [dbo].[Certificates] ADD [ObjectName] nvarchar(512) NULL
	END
GO

IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'Version' AND [object_id] = OBJECT_ID(N'Certificates'))
	BEGIN
		ALTER TABLE [dbo].[Certificates] ADD [Version] nvarchar(512) NULL
	END
GO

exec dbo.OpenCYNEDEXKey;
UPDATE Certificates set ObjectName = ISNULL(dbo.CYNEDEXDecryptString('cynedex-certificate-' + cast(Id as varchar(5))), 'cynedex-certificate-' + cast(Id as varchar(5))) WHERE ObjectName IS NULL;
exec dbo.CloseCYNEDEXKey;
GO

ALTER PROCEDURE [dbo].[GetCertificateById]	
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
	 FROM [dbo].[Certificates] n
	 LEFT OUTER JOIN [dbo].[TaggedItems] ti
	 ON n.ID = ti.LinkedItemId
	 INNER JOIN UsersDecrypted U 
	 ON U.UserID = n.UserId
	 WHERE n.ID = @Id
	 exec dbo.CloseCYNEDEXKey;
END
GO

ALTER PROCEDURE [dbo].[UpdateCertificate]	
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
	UPDATE [dbo].[Certificates]
	   SET [UserId] = @UserId
		  ,[Description] = ISNULL(dbo.CYNEDEXEncryptString(@Description), @Description)
		  ,[CreatedDate] = @CreatedDate
		  ,[UpdatedDate] = @UpdatedDate
		  ,[IsPrivate] = @IsPrivate
		  ,[UpdatedBy] = @UpdatedBy
	 WHERE ID = @Id
END
GO

ALTER PROCEDURE [dbo].[AddCertificate]	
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
 	DECLARE @Certificateid int
	DECLARE @idoc int
	INSERT INTO [dbo].[Certificates]
           ([UserId],[Description],[CreatedDate],[IsPrivate],[UpdatedDate],[CreatedBy],[UpdatedBy])
    VALUES
           (@UserId,ISNULL(dbo.CYNEDEXEncryptString(@Description), @Description),@CreatedDate,@IsPrivate,@UpdatedDate,@CreatedBy,@UpdatedBy)

	SELECT @Certificateid = SCOPE_IDENTITY()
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
	 @Certificateid,
	 @CreatedDate,
	 tim.Text
	 FROM OPENXML(@idoc, '/ArrayOfTagItemModel/TagItemModel',1) WITH
	(
		TagTypeId int 'Id',
		TagTypeInt int 'TagTypeInt',
		[Text] nvarchar(100) 'Text'
	) as tim

	SELECT @Certificateid
END
GO

ALTER PROCEDURE [dbo].[GetCertificatesPaged]	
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
		SET @condition = @condition + ' AND N.' + QUOTENAME(@FilterColumn) + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(ISNULL(dbo.CYNEDEXDecryptString(N.Description), N.Description) LIKE @FilterValue )'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'N.CreatedDate DESC'

DECLARE @SortDirection nvarchar(5) = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
	SET @SortDirection = ' DESC'
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
	SET @SortDirection = ' ASC'
SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - LEN(@SortDirection)))

DECLARE @SortColumnName sysname
SELECT @SortColumnName = name FROM sys.columns
WHERE [object_id] = OBJECT_ID(N'Certificates') AND name = PARSENAME(@SortColumn, 1)

IF @SortColumnName IS NULL
BEGIN
	EXEC CloseCYNEDEXKey
	RAISERROR('Unknown sort column', 16, 1)
	RETURN
END

SET @SortColumn = @SortColumnName + @SortDirection

SET @OrderSortColumn = @SortColumn

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM Certificates N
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
UPDATE Certificates set ObjectName = ISNULL(dbo.CYNEDEXDecryptString('cynedex-certificate-' + cast(Id as varchar(5))), 'cynedex-certificate-' + cast(Id as varchar(5))) WHERE ObjectName IS NULL;
exec dbo.CloseCYNEDEXKey;
GO

ALTER PROCEDURE [dbo].[GetCertificatesLogPaged]	
(
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@CertificateId int
)
AS
BEGIN
EXEC OpenCYNEDEXKey

DECLARE @condition nvarchar(700)
DECLARE @OrderSortColumn nvarchar(50)
SET @condition = '(@CertificateId = 0 OR N.CertificateId = @CertificateId)'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@FilterColumn, 1)) + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(ISNULL(dbo.CYNEDEXDecryptString(N.Comment), N.Comment) LIKE @FilterValue )'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'N.CreatedDate DESC'

DECLARE @SortDirection nvarchar(5) = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
	SET @SortDirection = ' DESC'
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
	SET @SortDirection = ' ASC'
SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - LEN(@SortDirection)))

DECLARE @SortColumnName sysname
DECLARE @SortColumnAlias sysname = PARSENAME(@SortColumn, 2)
SELECT @SortColumnName = name FROM sys.columns
WHERE [object_id] IN (OBJECT_ID(N'CertificatesLog'), OBJECT_ID(N'UsersDecrypted')) AND name = PARSENAME(@SortColumn, 1)

IF @SortColumnName IS NULL OR PARSENAME(@SortColumn, 3) IS NOT NULL OR (@SortColumnAlias IS NOT NULL AND @SortColumnAlias NOT IN ('N', 'U'))
BEGIN
	EXEC CloseCYNEDEXKey
	RAISERROR('Unknown sort column', 16, 1)
	RETURN
END

SET @SortColumn = ISNULL(@SortColumnAlias + '.', '') + @SortColumnName + @SortDirection

SET @OrderSortColumn = @SortColumn

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM CertificatesLog N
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
	N.CertificateId,
	N.CreatedDate,
	ISNULL(dbo.CYNEDEXDecryptString(N.Comment), N.Comment) as Comment,
	U.Username
' +	@fromSql +'
	JOIN @Items I ON I.ID = N.ID
	ORDER BY ' + @SortColumn

print @sql
	
exec sp_executesql @sql, N'@CertificateId int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
@CertificateId, @StartRow, @MaximumRows, @FilterValue

EXEC CloseCYNEDEXKey
END
GO

ALTER PROCEDURE [dbo].[AddCertificatesLog]	
(	
	@UserId int,
	@CertificateId int,
	@CreatedDate datetime,
	@Comment nvarchar(max)
)
AS
BEGIN	
	exec dbo.OpenCYNEDEXKey;
	INSERT INTO [dbo].[CertificatesLog]
			   ([CertificateId],[UserId],[CreatedDate],[Comment])
		 VALUES
			   (@CertificateId,@UserId,@CreatedDate,ISNULL(dbo.CYNEDEXEncryptString(@Comment), @Comment));
	exec dbo.CloseCYNEDEXKey;
END
GO
ALTER PROCEDURE [dbo].[UpdateCertificate]	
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
    exec dbo.OpenCYNEDEXKey;
	UPDATE [dbo].[Certificates]
	   SET [UserId] = @UserId
		  ,[Description] = ISNULL(dbo.CYNEDEXEncryptString(@Description), @Description)
		  ,[CreatedDate] = @CreatedDate
		  ,[UpdatedDate] = @UpdatedDate
		  ,[IsPrivate] = @IsPrivate
		  ,[UpdatedBy] = @UpdatedBy
	 WHERE ID = @Id;
    exec dbo.CloseCYNEDEXKey;
END
GO

IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'DeletedAt' AND [object_id] = OBJECT_ID(N'Certificates'))
	BEGIN
		ALTER TABLE [dbo].[Certificates] ADD DeletedAt datetime NULL;
	END
GO

ALTER PROCEDURE [dbo].[GetCertificatesPaged]	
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
		SET @condition = @condition + ' AND N.' + QUOTENAME(@FilterColumn) + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(ISNULL(dbo.CYNEDEXDecryptString(N.Description), N.Description) LIKE @FilterValue )'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'N.CreatedDate DESC'

DECLARE @SortDirection nvarchar(5) = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
	SET @SortDirection = ' DESC'
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
	SET @SortDirection = ' ASC'
SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - LEN(@SortDirection)))

DECLARE @SortColumnName sysname
SELECT @SortColumnName = name FROM sys.columns
WHERE [object_id] = OBJECT_ID(N'Certificates') AND name = PARSENAME(@SortColumn, 1)

IF @SortColumnName IS NULL
BEGIN
	EXEC CloseCYNEDEXKey
	RAISERROR('Unknown sort column', 16, 1)
	RETURN
END

SET @SortColumn = @SortColumnName + @SortDirection

SET @OrderSortColumn = @SortColumn

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM Certificates N
INNER JOIN UsersDecrypted AS U ON U.UserID = N.UserId '

IF @TagType > -1 AND @TagTypeId > -1
BEGIN
	SET @condition = @condition + ' AND TagType = @TagType AND TagTypeId = @TagTypeId'
	SET @fromSql = @fromSql + ' INNER JOIN TaggedItems AS ti ON N.ID = ti.LinkedItemId AND ti.LinkedItemType = 2 AND ti.TagType=@TagType ' 
END

DECLARE @sql nvarchar(3500)

set @sql = '
SELECT COUNT(N.ID) ' + @fromSql + ' WHERE DeletedAt IS NULL AND ' + @condition + '

DECLARE @Items AS TABLE
(
	ID int
);

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY N.' + @OrderSortColumn + ') as Row, N.ID '
	+ @fromSql + ' WHERE DeletedAt IS NULL AND ' + @condition + '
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

IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'DeletedAt' AND [object_id] = OBJECT_ID(N'Certificates'))
	BEGIN
		ALTER TABLE [dbo].[Certificates] ADD DeletedAt datetime NULL;
	END
GO

ALTER PROCEDURE [dbo].[GetCertificatesPaged]	
(
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@UserId int,
	@TagType int,
	@TagTypeId int,
    @ShowDeleted bit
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
		SET @condition = @condition + ' AND N.' + QUOTENAME(@FilterColumn) + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(ISNULL(dbo.CYNEDEXDecryptString(N.Description), N.Description) LIKE @FilterValue )'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'N.CreatedDate DESC'

DECLARE @SortDirection nvarchar(5) = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
	SET @SortDirection = ' DESC'
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
	SET @SortDirection = ' ASC'
SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - LEN(@SortDirection)))

DECLARE @SortColumnName sysname
SELECT @SortColumnName = name FROM sys.columns
WHERE [object_id] = OBJECT_ID(N'Certificates') AND name = PARSENAME(@SortColumn, 1)

IF @SortColumnName IS NULL
BEGIN
	EXEC CloseCYNEDEXKey
	RAISERROR('Unknown sort column', 16, 1)
	RETURN
END

SET @SortColumn = @SortColumnName + @SortDirection

SET @OrderSortColumn = @SortColumn

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM Certificates N
INNER JOIN UsersDecrypted AS U ON U.UserID = N.UserId '

IF @TagType > -1 AND @TagTypeId > -1
BEGIN
	SET @condition = @condition + ' AND TagType = @TagType AND TagTypeId = @TagTypeId'
	SET @fromSql = @fromSql + ' INNER JOIN TaggedItems AS ti ON N.ID = ti.LinkedItemId AND ti.LinkedItemType = 2 AND ti.TagType=@TagType ' 
END

DECLARE @sql nvarchar(3500)

set @sql = '
SELECT COUNT(N.ID) ' + @fromSql + ' WHERE (@ShowDeleted = 1 OR DeletedAt IS NULL) AND ' + @condition + '

DECLARE @Items AS TABLE
(
	ID int
);

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY N.' + @OrderSortColumn + ') as Row, N.ID '
	+ @fromSql + ' WHERE (@ShowDeleted  = 1 OR DeletedAt IS NULL) AND ' + @condition + '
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
	
exec sp_executesql @sql, N'@UserId int, @StartRow int, @MaximumRows int, @TagType int, @TagTypeId int, @ShowDeleted bit, @FilterValue nvarchar(50)',
@UserId, @StartRow, @MaximumRows, @TagType, @TagTypeId, @ShowDeleted, @FilterValue

EXEC CloseCYNEDEXKey
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'CertificatesHistory')
BEGIN
	CREATE TABLE [dbo].[CertificatesHistory](
		[ID] [int] PRIMARY KEY IDENTITY(1,1) NOT NULL,
        [HistoryCreatedDate] datetime NOT NULL DEFAULT(GetDate()),
		[CertificateId] int NOT NULL,
		[UserId] [int] NOT NULL,
		[Description] [nvarchar](max) NOT NULL,
		[CreatedDate] [datetime] NOT NULL,
		[UpdatedDate] [datetime] NOT NULL,
		[IsPrivate] [bit] NOT NULL,
		[UpdatedBy] [int] NOT NULL DEFAULT(1),
		[CreatedBy] [int] NOT NULL DEFAULT(1),
		[Version] nvarchar(512) NULL,
		FOREIGN KEY (CertificateId) REFERENCES Certificates (Id)
	);
END
GO

ALTER PROCEDURE [dbo].[UpdateCertificate]	
(
	@Id int,
	@IsPrivate bit,
	@UserId int,	
	@Description nvarchar(max),
	@CreatedDate datetime,
	@UpdatedDate datetime,
	@UpdatedBy int,
    @Version nvarchar(max)
)
AS
BEGIN
    exec dbo.OpenCYNEDEXKey;
    IF ((SELECT COUNT(*) FROM (SELECT [UserId], [Description], [CreatedDate], [UpdatedDate], [IsPrivate], [UpdatedBy], [Version] FROM Certificates WHERE ID = @Id
UNION SELECT @UserId, ISNULL(dbo.CYNEDEXEncryptString(@Description), @Description), @CreatedDate, @UpdatedDate, @IsPrivate, @UpdatedBy,ISNULL(dbo.CYNEDEXEncryptString(@Version), @Version) ) T) > 1)
    BEGIN
        INSERT INTO CertificatesHistory (CertificateId, [UserId], [Description], [CreatedDate], [UpdatedDate], [IsPrivate], [UpdatedBy], [Version])
        SELECT @Id, [UserId], [Description], [CreatedDate], [UpdatedDate], [IsPrivate], [UpdatedBy], [Version] FROM Certificates WHERE Id=@Id;
	    UPDATE [dbo].[Certificates]
	       SET [UserId] = @UserId
		      ,[Description] = ISNULL(dbo.CYNEDEXEncryptString(@Description), @Description)
		      ,[CreatedDate] = @CreatedDate
		      ,[UpdatedDate] = @UpdatedDate
		      ,[IsPrivate] = @IsPrivate
		      ,[UpdatedBy] = @UpdatedBy
              ,[Version]= ISNULL(dbo.CYNEDEXEncryptString(@Version), @Version)
	     WHERE ID = @Id;
    END
    exec dbo.CloseCYNEDEXKey;
END
GO
IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'DeleteCertificate')
DROP PROCEDURE dbo.DeleteCertificate
GO
CREATE PROCEDURE [dbo].[DeleteCertificate]	
(
	@Id int
)
AS
BEGIN
 	 DELETE FROM [dbo].[TaggedItems]
	 WHERE LinkedItemId = @Id
	 AND LinkedItemType = 1 

	 DELETE FROM [dbo].[AccessItems]
	 WHERE LinkedItemId = @Id
	 AND LinkedItemType = 1 

	 DELETE FROM [dbo].[CertificatesLog]
	 WHERE CertificateId = @Id

	 DELETE FROM [dbo].[CertificatesHistory]
	 WHERE CertificateId = @Id
	 
	 DELETE FROM [dbo].[Certificates]
	 WHERE ID = @Id
END
GO

ALTER PROCEDURE [dbo].[GetCertificatesPaged]	
(
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@UserId int,
	@TagType int,
	@TagTypeId int,
    @ShowDeleted bit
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
		SET @condition = @condition + ' AND N.' + QUOTENAME(@FilterColumn) + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(ISNULL(dbo.CYNEDEXDecryptString(N.Description), N.Description) LIKE @FilterValue )'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'N.CreatedDate DESC'

DECLARE @SortDirection nvarchar(5) = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
	SET @SortDirection = ' DESC'
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
	SET @SortDirection = ' ASC'
SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - LEN(@SortDirection)))

DECLARE @SortColumnName sysname
SELECT @SortColumnName = name FROM sys.columns
WHERE [object_id] = OBJECT_ID(N'Certificates') AND name = PARSENAME(@SortColumn, 1)

IF @SortColumnName IS NULL
BEGIN
	EXEC CloseCYNEDEXKey
	RAISERROR('Unknown sort column', 16, 1)
	RETURN
END

SET @SortColumn = @SortColumnName + @SortDirection

SET @OrderSortColumn = @SortColumn

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM Certificates N
INNER JOIN UsersDecrypted AS U ON U.UserID = N.UserId '

IF @TagType > -1 AND @TagTypeId > -1
BEGIN
	SET @condition = @condition + ' AND TagType = @TagType AND TagTypeId = @TagTypeId'
	SET @fromSql = @fromSql + ' INNER JOIN TaggedItems AS ti ON N.ID = ti.LinkedItemId AND ti.LinkedItemType = 2 AND ti.TagType=@TagType ' 
END

DECLARE @sql nvarchar(3500)

set @sql = '
SELECT COUNT(N.ID) ' + @fromSql + ' WHERE (@ShowDeleted = 1 OR DeletedAt IS NULL) AND ' + @condition + '

DECLARE @Items AS TABLE
(
	ID int
);

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY N.' + @OrderSortColumn + ') as Row, N.ID '
	+ @fromSql + ' WHERE (@ShowDeleted  = 1 OR DeletedAt IS NULL) AND ' + @condition + '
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
	N.UpdatedBy,
    N.DeletedAt
' +	@fromSql +'
	JOIN @Items I ON I.ID = N.ID
	ORDER BY N.' + @SortColumn

print @sql
	
exec sp_executesql @sql, N'@UserId int, @StartRow int, @MaximumRows int, @TagType int, @TagTypeId int, @ShowDeleted bit, @FilterValue nvarchar(50)',
@UserId, @StartRow, @MaximumRows, @TagType, @TagTypeId, @ShowDeleted, @FilterValue

EXEC CloseCYNEDEXKey
END
GO

"
);
        }
        public override void Down()
        {
        } 
    }
}
