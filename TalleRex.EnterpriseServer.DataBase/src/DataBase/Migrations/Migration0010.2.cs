/*
 * Adds a non-null UpdateInProcess flag to dbo.Device and rebuilds three device read procedures so
 * that each returns it. It then registers a DEVICES_COUNT parameter for the send-device-command
 * schedule task. GetDevicesPaged and GetDevicesGridPaged follow one pattern: they check and
 * bracket the filter and sort column names, build the WHERE and ORDER BY clauses as text, and run
 * the result through sp_executesql with the other values bound as parameters. Each procedure opens
 * the CYNEDEX key before decrypting ApiKey, Info and Settings, and closes it at the end and before
 * each validation error.
 */
using System;
using FluentMigrator;
using TalleRex.EnterpriseServer.Database.Extensions;


namespace TalleRex.EnterpriseServer.Database.Migrations
{
	/// <summary>
	/// Version 10 sets where this class runs in the migration order, and FluentMigrator records the
	/// version once it is applied.
	/// </summary>
	[Migration(10, "Deivce: UpdateInProcess column")]
	public class Migration0010 : Migration
	{
		/// <summary>
		/// The column is created first because all three procedures rebuilt below select
		/// D.UpdateInProcess.
		/// </summary>
		public override void Up()
		{
			// The existence check lets a rerun leave the column alone. SetExistingRowsTo(false)
			// fills the current rows so that the NOT NULL constraint holds, and the default covers
			// later inserts that omit the value.
			if (!this.ColumnExists("Device", "UpdateInProcess", "dbo"))
				Create.Column("UpdateInProcess").OnTable("Device").InSchema("dbo").AsBoolean().SetExistingRowsTo(false).WithDefaultValue(false).NotNullable();

			// PARSENAME splits the filter or sort name and QUOTENAME brackets each part, so
			// 'D.Name DESC' becomes '[D].[Name] DESC' and 'Name' becomes '[Name]'. A name that
			// PARSENAME rejects gives NULL, and the procedure then closes the key and raises an
			// error. With no filter column, Name is matched with LIKE @FilterValue, so any
			// wildcards come from the caller. The batch returns the total count first and then the
			// page: @StartRow 20 with @MaximumRows 10 keeps rows 21 to 30. The doubled quotes in
			// the Info line become an empty-string literal inside the built SQL.
			this.Execute.Sql(@"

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
	BEGIN
		DECLARE @FilterColumnName nvarchar(300)
		SET @FilterColumn = LTRIM(RTRIM(@FilterColumn))
		SET @FilterColumnName = ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@FilterColumn, 1))
		IF @FilterColumnName IS NULL
		BEGIN
			EXEC CloseCYNEDEXKey
			RAISERROR('Invalid filter column', 16, 1)
			RETURN
		END
		SET @condition = @condition + ' AND ' + @FilterColumnName + ' LIKE @FilterValue'
	END
	ELSE
		SET @condition = @condition + ' AND ' + '(Name LIKE @FilterValue)'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'Name ASC'

DECLARE @OrderBy nvarchar(300)
DECLARE @SortDirection nvarchar(5)
SET @SortDirection = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF @SortColumn LIKE '% DESC'
BEGIN
	SET @SortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF @SortColumn LIKE '% ASC'
BEGIN
	SET @SortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END
SET @OrderBy = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection
IF @OrderBy IS NULL
BEGIN
	EXEC CloseCYNEDEXKey
	RAISERROR('Invalid sort column', 16, 1)
	RETURN
END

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
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @OrderBy + ') as Row, D.ID '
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
	ORDER BY ' + @OrderBy

print @sql
	
exec sp_executesql @sql, N'@WithInfo bit, @Deleted bit, @ItemID int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
@WithInfo, @Deleted, @ItemID, @StartRow, @MaximumRows, @FilterValue

EXEC CloseCYNEDEXKey
END
GO

");

			// Grid variant joins each device to its owning package and user. This makes Username
			// available to the default filter and to the output. OrganizationLocationId 0 matches
			// devices with no location (NULL or 0), a positive value matches exactly, and a
			// negative value adds no location filter. As in GetDevicesPaged, the page is
			// re-sorted by the same ORDER BY, since the join to @Items does not preserve row
			// order.
			this.Execute.Sql(@"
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
	BEGIN
		DECLARE @FilterColumnName nvarchar(300)
		SET @FilterColumn = LTRIM(RTRIM(@FilterColumn))
		SET @FilterColumnName = ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@FilterColumn, 1))
		IF @FilterColumnName IS NULL
		BEGIN
			EXEC CloseCYNEDEXKey
			RAISERROR('Invalid filter column', 16, 1)
			RETURN
		END
		SET @condition = @condition + ' AND ' + @FilterColumnName + ' LIKE @FilterValue'
	END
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

DECLARE @OrderBy nvarchar(300)
DECLARE @SortDirection nvarchar(5)
SET @SortDirection = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF @SortColumn LIKE '% DESC'
BEGIN
	SET @SortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF @SortColumn LIKE '% ASC'
BEGIN
	SET @SortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END
SET @OrderBy = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection
IF @OrderBy IS NULL
BEGIN
	EXEC CloseCYNEDEXKey
	RAISERROR('Invalid sort column', 16, 1)
	RETURN
END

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
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @OrderBy + ') as Row, D.ID '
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
	ORDER BY ' + @OrderBy

print @sql
	
exec sp_executesql @sql, N'@WithInfo bit, @Deleted bit, @ItemID int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
@WithInfo, @Deleted, @ItemID, @StartRow, @MaximumRows, @FilterValue

EXEC CloseCYNEDEXKey
END
GO
");

			// GetDevice returns a single device by ID with the same decrypted fields but uses no
			// dynamic SQL, so its Info fallback is a plain '' literal. The inner joins drop a
			// device that is missing from either view, and an unknown @Id gives an empty result
			// set.
			this.Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDevice')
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

			// Registers DEVICES_COUNT with order 3, type Int and no default for the
			// send-device-command task. It also gives each existing schedule of that task an empty
			// value for it. The IF NOT EXISTS check keeps a rerun from adding duplicate rows.
			this.Execute.Sql(@"IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_SEND_DEVICE_COMMAND' AND ParameterID='DEVICES_COUNT')
BEGIN
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) VALUES ('SCHEDULE_TASK_SEND_DEVICE_COMMAND', 'DEVICES_COUNT', 'Int', null, 3);
    INSERT INTO ScheduleParameters(ScheduleID, ParameterID, ParameterValue) SELECT ScheduleID, 'DEVICES_COUNT', '' FROM Schedule WHERE TaskID='SCHEDULE_TASK_SEND_DEVICE_COMMAND'
END");
		}

		/// <summary>
		/// This migration cannot be rolled back, and a down run throws.
		/// </summary>
		public override void Down()
		{
			throw new NotSupportedException();
		}
	}
}
