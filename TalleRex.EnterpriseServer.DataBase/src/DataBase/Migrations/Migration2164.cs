/*
 * Adds soft-delete viewing and a change history for passwords. It again adds DeletedAt if missing
 * and gives GetPasswordsPaged a @ShowDeleted flag. It creates PasswordsHistory with a foreign key
 * to Passwords, and redefines UpdatePassword so the current row is copied into PasswordsHistory
 * before it is overwritten.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// History rows take HistoryCreatedDate from GetDate(). UpdatePassword's INSERT does not list
    /// CreatedBy, so that column takes its default of 1.
    /// </summary>
    [Migration(2164, "#1409 Password - history")]
    public class Migration2164 : Migration
    {
        public override void Up()
        {
            // UpdatePassword compares the stored row with the new values, after encrypting
            // Description and Version the same way they are stored; where encryption yields NULL,
            // the plain value is used. UNION drops duplicate rows, so the count exceeds 1 only
            // when some value differs. Identical values give one row and write nothing. A changed
            // Description gives two rows, so the old row is copied into PasswordsHistory and then
            // Passwords is updated. When no row has the given ID, the union holds only the new
            // values and nothing is written.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'DeletedAt' AND [object_id] = OBJECT_ID(N'Passwords'))
	BEGIN
		ALTER TABLE [dbo].[Passwords] ADD DeletedAt datetime NULL;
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
	@TagTypeId int,
    @ShowDeleted bit
)
AS
BEGIN
EXEC OpenCYNEDEXKey

DECLARE @condition nvarchar(700)
DECLARE @OrderSortColumn nvarchar(128)
DECLARE @SortDirection nvarchar(5)
SET @condition = '(@UserId = 0 OR N.UserId = @UserId)'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND N.' + QUOTENAME(@FilterColumn) + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(ISNULL(dbo.CYNEDEXDecryptString(N.Description), N.Description) LIKE @FilterValue )'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'CreatedDate DESC'

SET @SortDirection = ''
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

SET @OrderSortColumn = QUOTENAME(@SortColumn) + @SortDirection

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
	ORDER BY N.' + @OrderSortColumn

print @sql
	
exec sp_executesql @sql, N'@UserId int, @StartRow int, @MaximumRows int, @TagType int, @TagTypeId int, @ShowDeleted bit, @FilterValue nvarchar(50)',
@UserId, @StartRow, @MaximumRows, @TagType, @TagTypeId, @ShowDeleted, @FilterValue

EXEC CloseCYNEDEXKey
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'PasswordsHistory')
BEGIN
	CREATE TABLE [dbo].[PasswordsHistory](
		[ID] [int] PRIMARY KEY IDENTITY(1,1) NOT NULL,
        [HistoryCreatedDate] datetime NOT NULL DEFAULT(GetDate()),
		[PasswordId] int NOT NULL,
		[UserId] [int] NOT NULL,
		[Description] [nvarchar](max) NOT NULL,
		[CreatedDate] [datetime] NOT NULL,
		[UpdatedDate] [datetime] NOT NULL,
		[IsPrivate] [bit] NOT NULL,
		[UpdatedBy] [int] NOT NULL DEFAULT(1),
		[CreatedBy] [int] NOT NULL DEFAULT(1),
		[Version] nvarchar(512) NULL,
		FOREIGN KEY (PasswordId) REFERENCES Passwords (Id)
	);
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
	@UpdatedBy int,
    @Version nvarchar(max)
)
AS
BEGIN
    exec dbo.OpenCYNEDEXKey;
    IF ((SELECT COUNT(*) FROM (SELECT [UserId], [Description], [CreatedDate], [UpdatedDate], [IsPrivate], [UpdatedBy], [Version] FROM Passwords WHERE ID = @Id
UNION SELECT @UserId, ISNULL(dbo.CYNEDEXEncryptString(@Description), @Description), @CreatedDate, @UpdatedDate, @IsPrivate, @UpdatedBy,ISNULL(dbo.CYNEDEXEncryptString(@Version), @Version) ) T) > 1)
    BEGIN
        INSERT INTO PasswordsHistory (PasswordId, [UserId], [Description], [CreatedDate], [UpdatedDate], [IsPrivate], [UpdatedBy], [Version])
        SELECT @Id, [UserId], [Description], [CreatedDate], [UpdatedDate], [IsPrivate], [UpdatedBy], [Version] FROM Passwords WHERE Id=@Id;
	    UPDATE [dbo].[Passwords]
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

");
        }

        public override void Down()
        {
        }
    }
}
