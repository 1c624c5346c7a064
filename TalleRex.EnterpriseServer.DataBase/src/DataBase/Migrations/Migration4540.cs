/*
 * Replaces three paged log-reading stored procedures so that the Username column shows "UserName /
 * FullName", or only UserName when the full name is null or empty. Each procedure builds a filter
 * and a sort from its parameters and checks column names against a character whitelist. It then
 * runs one dynamic statement through sp_executesql that returns a total count and then the
 * requested page. Up rebuilds the three procedures one after another. Each rebuild drops the old
 * procedure if it exists and then creates the new one, so running it again gives the same result.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4540, "13391 - show username as username / fullname for some Logs")]
public class Migration4540: Migration
{
    public override void Up()
    {
        AlterGetPasswordsLogPaged();
        AlterGetNotesLogPaged();
        AlterGetCertificatesLogPaged();
    }

    public override void Down()
    {
    }

    private void AlterGetPasswordsLogPaged()
    {
        // The first result set is the total match count and the second is the page, so callers
        // must read both in that order. The Comment is decrypted between OpenCYNEDEXKey and
        // CloseCYNEDEXKey, and ISNULL keeps the stored text when decryption yields null.
        Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPasswordsLogPaged')
    DROP PROCEDURE [dbo].[GetPasswordsLogPaged]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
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
DECLARE @OrderSortColumn nvarchar(50)
SET @condition = '(@PasswordId = 0 OR N.PasswordId = @PasswordId)'

IF @FilterColumn LIKE '%[^a-zA-Z0-9_.]%'
SET @FilterColumn = ''

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(ISNULL(dbo.CYNEDEXDecryptBigString(N.Comment), N.Comment) LIKE @FilterValue )'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'N.CreatedDate DESC'

IF REPLACE(REPLACE(@SortColumn, ' DESC', ''), ' ASC', '') LIKE '%[^a-zA-Z0-9_.]%'
SET @SortColumn = 'N.CreatedDate DESC'

SET @OrderSortColumn = @SortColumn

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
	ISNULL(dbo.CYNEDEXDecryptBigString(N.Comment), N.Comment) as Comment,
	CASE ISNULL(U.FullName, '''')
							WHEN '''' THEN U.UserName			
							ELSE U.UserName + '' / '' + U.FullName
	END as Username
' +	@fromSql +'
	JOIN @Items I ON I.ID = N.ID
	ORDER BY ' + @SortColumn

print @sql
	
exec sp_executesql @sql, N'@PasswordId int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
@PasswordId, @StartRow, @MaximumRows, @FilterValue

EXEC CloseCYNEDEXKey
END
GO");
    }

    private void AlterGetNotesLogPaged()
    {
        Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetNotesLogPaged')
    DROP PROCEDURE [dbo].[GetNotesLogPaged]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[GetNotesLogPaged]	
(
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@NoteId int
)
AS
BEGIN
EXEC OpenCYNEDEXKey

DECLARE @condition nvarchar(700)
DECLARE @OrderSortColumn nvarchar(50)
SET @condition = '(@NoteId = 0 OR N.NoteId = @NoteId)'

IF @FilterColumn LIKE '%[^a-zA-Z0-9_.]%'
SET @FilterColumn = ''

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(N.Comment LIKE @FilterValue )'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'N.CreatedDate DESC'

IF REPLACE(REPLACE(@SortColumn, ' DESC', ''), ' ASC', '') LIKE '%[^a-zA-Z0-9_.]%'
SET @SortColumn = 'N.CreatedDate DESC'

SET @OrderSortColumn = @SortColumn

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM NotesLog N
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
	N.NoteId,
	N.CreatedDate,
	N.Comment,
	CASE ISNULL(U.FullName, '''')
							WHEN '''' THEN U.UserName			
							ELSE U.UserName + '' / '' + U.FullName
	END as Username
' +	@fromSql +'
	JOIN @Items I ON I.ID = N.ID
	ORDER BY ' + @SortColumn

print @sql
	
exec sp_executesql @sql, N'@NoteId int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
@NoteId, @StartRow, @MaximumRows, @FilterValue

EXEC CloseCYNEDEXKey
END
GO");
    }

    private void AlterGetCertificatesLogPaged()
    {
        Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetCertificatesLogPaged')
    DROP PROCEDURE [dbo].[GetCertificatesLogPaged]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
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

IF @FilterColumn LIKE '%[^a-zA-Z0-9_.]%'
SET @FilterColumn = ''

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(ISNULL(dbo.CYNEDEXDecryptBigString(N.Comment), N.Comment) LIKE @FilterValue )'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'N.CreatedDate DESC'

IF REPLACE(REPLACE(@SortColumn, ' DESC', ''), ' ASC', '') LIKE '%[^a-zA-Z0-9_.]%'
SET @SortColumn = 'N.CreatedDate DESC'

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
	ISNULL(dbo.CYNEDEXDecryptBigString(N.Comment), N.Comment) as Comment,
	CASE ISNULL(U.FullName, '''')
						WHEN '''' THEN U.UserName			
						ELSE U.UserName + '' / '' + U.FullName
	END as Username
' +	@fromSql +'
	JOIN @Items I ON I.ID = N.ID
	ORDER BY ' + @SortColumn

print @sql
	
exec sp_executesql @sql, N'@CertificateId int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
@CertificateId, @StartRow, @MaximumRows, @FilterValue

EXEC CloseCYNEDEXKey
END
GO");
    }
}
