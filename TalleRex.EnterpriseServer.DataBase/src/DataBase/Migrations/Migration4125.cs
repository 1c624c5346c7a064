/*
 * Re-encrypts the Comment column of PasswordsLog and CertificatesLog with
 * dbo.CYNEDEXEncryptBigString, then alters the four stored procedures that write and page those
 * logs so they use the BigString encrypt and decrypt functions. Every batch opens the key with
 * dbo.OpenCYNEDEXKey before it touches Comment and closes it afterwards, and the paged procedures
 * also close it on their early-return error paths. The paged procedures check caller-supplied
 * filter and sort columns against the log table or UsersDecrypted and quote them. They then build
 * one dynamic batch that returns a total count, followed by the requested page with decrypted
 * comments and usernames.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order and records each applied
    /// version, so this script runs once per database and before version 4126.
    /// </summary>
    [Migration(4125, "#11426: [Documentation: Passwords/Notes] Data Truncation Error When Adding Long Notes to Passwords")]
    public class Migration4125 : Migration
    {
        public override void Up()
        {
            // The GO lines split the script into batches, and each ALTER PROCEDURE needs this
            // because T-SQL requires it to start a batch. In the paged procedures, a sort such as
            // 'U.Username desc' loses its ' DESC' suffix. PARSENAME then gives table U and column
            // Username, COL_LENGTH confirms the column exists in dbo.UsersDecrypted, and the ORDER
            // BY becomes [U].[Username] DESC. A bare name passes if either table has it, and a
            // three-part name is rejected. A filter value with no filter column is matched against
            // the decrypted comment. @FilterValue and the IDs go in as sp_executesql parameters.
            // For example, @StartRow 20 with @MaximumRows 10 returns rows 21 to 30, and an ID of 0
            // selects all.
            Execute.Sql(
@"exec dbo.OpenCYNEDEXKey
update PasswordsLog set Comment = dbo.CYNEDEXEncryptBigString(dbo.CYNEDEXDecryptString(Comment))
where len(Comment) < 115852 AND dbo.CYNEDEXDecryptString(Comment) is not null;
exec dbo.CloseCYNEDEXKey;
GO

exec dbo.OpenCYNEDEXKey
update CertificatesLog set Comment = dbo.CYNEDEXEncryptBigString(dbo.CYNEDEXDecryptString(Comment))
where len(Comment) < 115852 AND dbo.CYNEDEXDecryptString(Comment) is not null;
exec dbo.CloseCYNEDEXKey;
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
		 SELECT
			   @PasswordId,@UserId,@CreatedDate,ISNULL(dbo.CYNEDEXEncryptBigString(@Comment), @Comment)
		 FROM Passwords WHERE ID=@PasswordId;
	exec dbo.CloseCYNEDEXKey;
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
		 SELECT
			   @CertificateId,@UserId,@CreatedDate,ISNULL(dbo.CYNEDEXEncryptBigString(@Comment), @Comment)
		 FROM Certificates WHERE ID=@CertificateId;
	exec dbo.CloseCYNEDEXKey;
END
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
DECLARE @OrderSortColumn nvarchar(300)
DECLARE @ColumnTable sysname
DECLARE @ColumnName sysname
DECLARE @SortDirection nvarchar(5) = ''
SET @condition = '(@PasswordId = 0 OR N.PasswordId = @PasswordId)'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
	BEGIN
		SET @FilterColumn = LTRIM(RTRIM(@FilterColumn))
		SET @ColumnTable = PARSENAME(@FilterColumn, 2)
		SET @ColumnName = PARSENAME(@FilterColumn, 1)
		IF PARSENAME(@FilterColumn, 3) IS NOT NULL OR @ColumnName IS NULL
			OR NOT ((ISNULL(@ColumnTable, 'N') = 'N' AND COL_LENGTH('dbo.PasswordsLog', @ColumnName) IS NOT NULL)
				OR (ISNULL(@ColumnTable, 'U') = 'U' AND COL_LENGTH('dbo.UsersDecrypted', @ColumnName) IS NOT NULL))
		BEGIN
			RAISERROR('Invalid filter column.', 16, 1)
			EXEC CloseCYNEDEXKey
			RETURN
		END
		SET @condition = @condition + ' AND ' + ISNULL(QUOTENAME(@ColumnTable) + '.', '') + QUOTENAME(@ColumnName) + ' LIKE @FilterValue'
	END
	ELSE
		SET @condition = @condition + ' AND ' + '(ISNULL(dbo.CYNEDEXDecryptBigString(N.Comment), N.Comment) LIKE @FilterValue )'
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

SET @ColumnTable = PARSENAME(@SortColumn, 2)
SET @ColumnName = PARSENAME(@SortColumn, 1)
IF PARSENAME(@SortColumn, 3) IS NOT NULL OR @ColumnName IS NULL
	OR NOT ((ISNULL(@ColumnTable, 'N') = 'N' AND COL_LENGTH('dbo.PasswordsLog', @ColumnName) IS NOT NULL)
		OR (ISNULL(@ColumnTable, 'U') = 'U' AND COL_LENGTH('dbo.UsersDecrypted', @ColumnName) IS NOT NULL))
BEGIN
	RAISERROR('Invalid sort column.', 16, 1)
	EXEC CloseCYNEDEXKey
	RETURN
END

SET @OrderSortColumn = ISNULL(QUOTENAME(@ColumnTable) + '.', '') + QUOTENAME(@ColumnName) + @SortDirection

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
DECLARE @OrderSortColumn nvarchar(300)
DECLARE @ColumnTable sysname
DECLARE @ColumnName sysname
DECLARE @SortDirection nvarchar(5) = ''
SET @condition = '(@CertificateId = 0 OR N.CertificateId = @CertificateId)'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
	BEGIN
		SET @FilterColumn = LTRIM(RTRIM(@FilterColumn))
		SET @ColumnTable = PARSENAME(@FilterColumn, 2)
		SET @ColumnName = PARSENAME(@FilterColumn, 1)
		IF PARSENAME(@FilterColumn, 3) IS NOT NULL OR @ColumnName IS NULL
			OR NOT ((ISNULL(@ColumnTable, 'N') = 'N' AND COL_LENGTH('dbo.CertificatesLog', @ColumnName) IS NOT NULL)
				OR (ISNULL(@ColumnTable, 'U') = 'U' AND COL_LENGTH('dbo.UsersDecrypted', @ColumnName) IS NOT NULL))
		BEGIN
			RAISERROR('Invalid filter column.', 16, 1)
			EXEC CloseCYNEDEXKey
			RETURN
		END
		SET @condition = @condition + ' AND ' + ISNULL(QUOTENAME(@ColumnTable) + '.', '') + QUOTENAME(@ColumnName) + ' LIKE @FilterValue'
	END
	ELSE
		SET @condition = @condition + ' AND ' + '(ISNULL(dbo.CYNEDEXDecryptBigString(N.Comment), N.Comment) LIKE @FilterValue )'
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

SET @ColumnTable = PARSENAME(@SortColumn, 2)
SET @ColumnName = PARSENAME(@SortColumn, 1)
IF PARSENAME(@SortColumn, 3) IS NOT NULL OR @ColumnName IS NULL
	OR NOT ((ISNULL(@ColumnTable, 'N') = 'N' AND COL_LENGTH('dbo.CertificatesLog', @ColumnName) IS NOT NULL)
		OR (ISNULL(@ColumnTable, 'U') = 'U' AND COL_LENGTH('dbo.UsersDecrypted', @ColumnName) IS NOT NULL))
BEGIN
	RAISERROR('Invalid sort column.', 16, 1)
	EXEC CloseCYNEDEXKey
	RETURN
END

SET @OrderSortColumn = ISNULL(QUOTENAME(@ColumnTable) + '.', '') + QUOTENAME(@ColumnName) + @SortDirection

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
	U.Username
' +	@fromSql +'
	JOIN @Items I ON I.ID = N.ID
	ORDER BY ' + @OrderSortColumn

print @sql
	
exec sp_executesql @sql, N'@CertificateId int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
@CertificateId, @StartRow, @MaximumRows, @FilterValue

EXEC CloseCYNEDEXKey
END
GO");
        }

        /// <summary>
        /// Down throws instead of reverting, so a rollback that reaches this version stops with an
        /// exception. The re-encrypted comments and the altered procedures are not restored by this
        /// class.
        /// </summary>
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
