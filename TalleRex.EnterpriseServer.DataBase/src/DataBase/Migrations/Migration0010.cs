/*
 * Adds the UpdateInProcess flag to Device, recreates three device read procedures so they return
 * it, and then registers a DEVICES_COUNT parameter for the send-device-command task.
 * GetDevicesPaged and GetDevicesGridPaged each build one dynamic SQL string that holds a total
 * count query, a ROW_NUMBER page written into a table variable, and the final row select. They run
 * it with sp_executesql so that the filter value and paging numbers stay parameters.
 * GetDevicesGridPaged also joins package and user data and filters by organization location, and
 * GetDevice returns one device by Id. The column is created first because the procedures below
 * select it.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.DataBase.Extensions;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(10, "Deivce: UpdateInProcess column")]
	public class Migration0010 : Migration
	{
		public override void Up()
		{
			// The ColumnExists check lets the migration run again on a database that already has
			// the column. SetExistingRowsTo(false) fills the current rows before NotNullable
			// applies, and the default covers later inserts that leave the column out.
			if (!this.ColumnExists("Device", "UpdateInProcess", "dbo"))
			{
				Create.Column("UpdateInProcess").OnTable("Device").InSchema("dbo").AsBoolean().SetExistingRowsTo(false).WithDefaultValue(false).NotNullable();
			}
			// @ItemID 0 means any item, and a null @Deleted takes deleted and live rows alike. A
			// filter column given as 'DS.Name' becomes [DS].[Name] through PARSENAME and
			// QUOTENAME; with no column, the filter applies to Name. A trailing ' ASC' or ' DESC'
			// is split off before quoting, so 'D.LastHeartbeat desc' yields [D].[LastHeartbeat]
			// DESC, and an empty sort becomes [Name] ASC. Rows StartRow+1 to StartRow+MaximumRows
			// are kept, so StartRow 20 and MaximumRows 10 give rows 21 to 30. The count comes back
			// first, then the page.
			Execute.Sql(@"

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDevicesPaged')
	DROP PROCEDURE GetDevicesPaged
GO
CREATE PROCEDURE [dbo].[GetDevicesPaged]	
(
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@ItemID INT,
	@Deleted BIT,
	@WithInfo BIT
)
AS
BEGIN
EXEC OpenCYNEDEXKey

DECLARE @condition nvarchar(700)
SET @condition = '(@ItemID = 0 OR D.ItemID = @ItemID) AND (@Deleted is NULL OR Deleted = @Deleted)'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 1)), QUOTENAME(@FilterColumn)) + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(Name LIKE @FilterValue)'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'Name ASC'

DECLARE @sortDirection nvarchar(5) = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
BEGIN
	SET @sortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
BEGIN
	SET @sortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END

DECLARE @orderBy nvarchar(300)
SET @orderBy = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + ISNULL(QUOTENAME(PARSENAME(@SortColumn, 1)), QUOTENAME(@SortColumn)) + @sortDirection

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM Device D with (NOLOCK)
JOIN DeviceSettingsView DS ON DS.Id=D.Id
JOIN DeviceItemView DI ON DI.Id=D.Id '


DECLARE @sql nvarchar(3500)

set @sql = '
SELECT COUNT(D.ID) ' + @fromSql + ' WHERE ' + @condition + '

DECLARE @Items AS TABLE
(
	ID int
);

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @orderBy + ') as Row, D.ID '
	+ @fromSql + ' WHERE ' + @condition + '
)

INSERT INTO @Items
SELECT ID FROM TempItems
WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

SELECT
	D.ID,
	[Guid],
	Name,
	FriendlyName,
	D.ItemID,
	UserItemID,
	LastHeartbeat,
	DeviceUser,
	DeviceUserId,
	CurrentUser,
	CurrentUserId,
	Deleted,
	ApiKey = dbo.NewFieldDecrypt(D.ApiKey),
	D.IsRemoteAd,
	D.IoTName,
	Info = CASE WHEN @WithInfo = 1 THEN ISNULL(dbo.NewBigFieldDecrypt(Info), '''') ELSE '''' END,
	DS.AdSyncEnabled,
	DS.VeeamEnabled,
	DS.VeeamLastConnectResult,
	DS.VeeamLastConnectMessage,
	D.DeviceType,
	D.SettingId,
	Settings=ISNULL(dbo.CYNEDEXDecryptString(d.Settings),d.Settings),
	D.UpdateInProcess
' +	@fromSql +'
	JOIN @Items I ON I.ID = D.ID
	ORDER BY ' + @orderBy

print @sql
	
exec sp_executesql @sql, N'@WithInfo bit, @Deleted bit, @ItemID int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
@WithInfo, @Deleted, @ItemID, @StartRow, @MaximumRows, @FilterValue

EXEC CloseCYNEDEXKey
END
GO

");
			// Differs from GetDevicesPaged in joining ServiceItems, Packages and UsersDecrypted,
			// in returning Username, PackageID and OrganizationLocationId, and in matching a
			// filter with no column against Name or Username. @OrganizationLocationId 0 selects
			// devices with no location (NULL or 0), a positive value selects that location, and a
			// negative value adds no location condition. The location id is cast into the SQL
			// text, so it is not in the sp_executesql parameter list.
			Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDevicesGridPaged')
	DROP PROCEDURE GetDevicesGridPaged
GO
CREATE PROCEDURE [dbo].[GetDevicesGridPaged]	
(
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@ItemID INT,
	@Deleted BIT,
	@WithInfo BIT,
	@OrganizationLocationId int 
)
AS
BEGIN
EXEC OpenCYNEDEXKey

DECLARE @condition nvarchar(700)
SET @condition = '(@ItemID = 0 OR D.ItemID = @ItemID) AND (@Deleted is NULL OR Deleted = @Deleted)'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 1)), QUOTENAME(@FilterColumn)) + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(Name LIKE @FilterValue OR Username LIKE @FilterValue)'
END

if @OrganizationLocationId = 0
BEGIN		
	SET @condition = @condition + ' AND (OrganizationLocationId is NULL OR OrganizationLocationId = 0) ' 
END
ELSE if @OrganizationLocationId > 0
BEGIN
	SET @condition = @condition + ' AND (OrganizationLocationId = ' + Cast(@OrganizationLocationId as nvarchar(MAX)) + ') ' 
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'Name ASC'

DECLARE @sortDirection nvarchar(5) = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
BEGIN
	SET @sortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
BEGIN
	SET @sortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END

DECLARE @orderBy nvarchar(300)
SET @orderBy = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + ISNULL(QUOTENAME(PARSENAME(@SortColumn, 1)), QUOTENAME(@SortColumn)) + @sortDirection

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM Device D with (NOLOCK)
JOIN DeviceItemView DI ON DI.ID=D.ID
JOIN DeviceSettingsView ds ON ds.ID=D.ID
INNER JOIN ServiceItems AS SI with (NOLOCK) on SI.ItemID = D.ItemID
INNER JOIN Packages AS P with (NOLOCK) ON SI.PackageID = P.PackageID
INNER JOIN UsersDecrypted AS U with (NOLOCK) ON P.UserID = U.UserID '


DECLARE @sql nvarchar(3500)

set @sql = '
SELECT COUNT(D.ID) ' + @fromSql + ' WHERE ' + @condition + '

DECLARE @Items AS TABLE
(
	ID int
);

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @orderBy + ') as Row, D.ID '
	+ @fromSql + ' WHERE ' + @condition + '
)

INSERT INTO @Items
SELECT ID FROM TempItems
WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

SELECT
	D.ID,
	[Guid],
	Name,
	FriendlyName,
	D.ItemID,
	UserItemID,
	LastHeartbeat,
	DeviceUser,
	DeviceUserId,
	CurrentUser,
	CurrentUserId,
	U.Username,
	P.PackageID,
	Deleted,
	ApiKey = dbo.NewFieldDecrypt(D.ApiKey),
	D.IsRemoteAd,
	D.IoTName,
	OrganizationLocationId,
	Info = CASE WHEN @WithInfo = 1 THEN ISNULL(dbo.NewBigFieldDecrypt(Info), '''') ELSE '''' END,
	ds.AdSyncEnabled,
	ds.VeeamEnabled,
	ds.VeeamLastConnectResult,
	ds.VeeamLastConnectMessage,
	d.DeviceType,
	d.SettingId,
	Settings=ISNULL(dbo.CYNEDEXDecryptString(d.Settings),d.Settings),
	d.UpdateInProcess
' +	@fromSql +'
	JOIN @Items I ON I.ID = D.ID
	ORDER BY ' + @orderBy

print @sql
	
exec sp_executesql @sql, N'@WithInfo bit, @Deleted bit, @ItemID int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
@WithInfo, @Deleted, @ItemID, @StartRow, @MaximumRows, @FilterValue

EXEC CloseCYNEDEXKey
END
GO
");
			// A static query with no paging or sorting. When @WithInfo is not 1, Info is an empty
			// string; otherwise it is the NewBigFieldDecrypt result, or an empty string when that
			// result is null. The select runs between OpenCYNEDEXKey and CloseCYNEDEXKey, as in
			// the list and grid procedures.
			Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDevice')
	DROP PROCEDURE GetDevice
GO
CREATE PROCEDURE [dbo].[GetDevice]	
(
	@Id INT,
	@WithInfo BIT
)
AS
BEGIN
EXEC OpenCYNEDEXKey

SELECT
	D.ID,
	[Guid],
	Name,
	FriendlyName,
	D.ItemID,
	UserItemID,
	LastHeartbeat,
	CurrentUser,
	CurrentUserId,
	Deleted,
	ApiKey = dbo.NewFieldDecrypt(D.ApiKey),
	D.IsRemoteAd,
	D.IoTName,
	Info = CASE WHEN @WithInfo = 1 THEN ISNULL(dbo.NewBigFieldDecrypt(Info), '') ELSE '' END,
	DS.AdSyncEnabled,
	DS.VeeamEnabled,
	OrganizationLocationId,
	DS.VeeamLastConnectResult,
	DS.VeeamLastConnectMessage,
	D.DeviceType,
	D.SettingId,
	Settings=ISNULL(dbo.CYNEDEXDecryptString(D.Settings),D.Settings),
	D.UpdateInProcess
FROM Device D with (NOLOCK)
	JOIN DeviceSettingsView DS on DS.ID = D.ID
	JOIN DeviceItemView DI on DI.ID = D.ID
	WHERE D.ID = @Id

EXEC CloseCYNEDEXKey
END
GO");
			// DEVICES_COUNT is registered with a null default at position 3. In the same guarded
			// block, each existing schedule of that task gets an empty value for it, so schedules
			// made earlier also carry the parameter. A rerun skips both inserts.
			Execute.Sql(@"IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_SEND_DEVICE_COMMAND' AND ParameterID='DEVICES_COUNT')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) VALUES ('SCHEDULE_TASK_SEND_DEVICE_COMMAND', 'DEVICES_COUNT', 'Int', null, 3);
    INSERT INTO ScheduleParameters(ScheduleID, ParameterID, ParameterValue) SELECT ScheduleID, 'DEVICES_COUNT', '' FROM Schedule WHERE TaskID='SCHEDULE_TASK_SEND_DEVICE_COMMAND'
END");
		}

		/// <summary>
		/// Down is empty, so a rollback keeps the column, the recreated procedures and the new
		/// parameter rows.
		/// </summary>
		public override void Down()
		{
		}
	}
}
