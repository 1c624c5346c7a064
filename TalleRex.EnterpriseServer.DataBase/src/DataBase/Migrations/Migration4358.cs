/*
 * Replaces the stored procedure GetDeviceLocalUsers, which filters, sorts and pages the
 * DeviceLocalUser rows of one device. It builds a dynamic query, run by sp_executesql, that
 * returns two result sets: first the count of matching rows, then the requested page. ALTER
 * PROCEDURE needs the procedure to exist already.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4358, "#12387: Refactor Device Users and get it from OS functions")]
    public class Migration4358 : Migration
    {
        public override void Up()
        {
            // The sort value is normalized first. A trailing ASC or DESC is split off, then a
            // leading u. and enclosing brackets are removed. A name that is not a column of
            // DeviceLocalUser falls back to Name ASC. For example, '[Caption] desc' becomes
            // u.[Caption] DESC. Rows are then numbered in that order, and only rows @StartRow+1
            // through @StartRow+@MaximumRows are kept, so @StartRow 20 with @MaximumRows 10
            // returns rows 21 to 30.
            this.Execute.Sql(@"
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

	DECLARE @sortField nvarchar(300), @sortDir nvarchar(4)
	SET @sortField = LTRIM(RTRIM(@SortColumn))
	SET @sortDir = 'ASC'
	IF UPPER(RIGHT(@sortField, 5)) = ' DESC'
	BEGIN
		SET @sortDir = 'DESC'
		SET @sortField = RTRIM(LEFT(@sortField, LEN(@sortField) - 5))
	END
	ELSE IF UPPER(RIGHT(@sortField, 4)) = ' ASC'
		SET @sortField = RTRIM(LEFT(@sortField, LEN(@sortField) - 4))

	IF UPPER(LEFT(@sortField, 2)) = 'U.'
		SET @sortField = SUBSTRING(@sortField, 3, LEN(@sortField))

	IF LEFT(@sortField, 1) = '[' AND RIGHT(@sortField, 1) = ']'
		SET @sortField = SUBSTRING(@sortField, 2, LEN(@sortField) - 2)

	IF COL_LENGTH('dbo.DeviceLocalUser', @sortField) IS NULL
	BEGIN
		SET @sortField = 'Name'
		SET @sortDir = 'ASC'
	END

	SET @SortColumn = 'u.' + QUOTENAME(@sortField) + ' ' + @sortDir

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
		  ,CAST (CASE WHEN EXISTS(SELECT ID FROM DeviceUsers JOIN DeviceActiveUsers ON DeviceActiveUsers.UserGuid=DeviceUsers.Guid AND DeviceActiveUsers.DeviceId=DeviceUsers.DeviceId WHERE DeviceUsers.DeviceId=u.[DeviceId] AND DeviceUsers.Name=u.Caption) THEN 1 ELSE 0 END as bit) as IsOnline
	' +	@fromSql +'
		JOIN @Items I ON I.ID = U.ID
		ORDER BY ' + @SortColumn

	exec sp_executesql @sql, N'@DeviceId int, @FilterColumn nvarchar(50), @FilterValue nvarchar(50), @SortColumn nvarchar(300), @StartRow int, @MaximumRows int',
	@DeviceId, @FilterColumn, @FilterValue, @SortColumn, @StartRow, @MaximumRows
END
GO
");

        }

        /// <summary>
        /// Down always throws, so the earlier body of the procedure cannot be restored through this
        /// migration.
        /// </summary>
        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
