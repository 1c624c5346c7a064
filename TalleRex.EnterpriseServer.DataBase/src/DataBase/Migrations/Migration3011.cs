/*
 * Moves the scheduled MFA report task onto an EMS compliance report and adds per-device Intune
 * exclusion data, all in one SQL script run from Up. The task keeps its
 * SCHEDULE_TASK_USERS_MFA_REPORT ID while its type, view control and letter settings name change.
 * Three Boolean report switches and a customer-level letter template are seeded. Four exclusion
 * columns are added to Device, and the device read procedures are recreated so they return those
 * columns and the updater's full name. A new procedure writes the columns. Every insert and column
 * addition first checks whether the row or column already exists.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// The three report switches are Boolean task parameters ordered 2, 3 and 4, and only the MFA
	/// one defaults to true; their INSERTs list no columns, so the values follow the table's column
	/// order. In the recreated read procedures, SettingName comes from S, which matches the
	/// device's own SettingId or, when that is null, a setting of the same DeviceType for the same
	/// ItemID. ISNULL then falls back to S1, a setting of that type with no ItemId. The updater's
	/// name comes through a LEFT JOIN, so devices never marked keep their row with a null
	/// ExclusionReasonUpdatedByFullName.
	/// </summary>
	[Migration(3011, "#2345. Devices Info - Joined to Intune: YES/NO.  EMS Compliance Monitoring Report.")]
	public class Migration3011 : Migration
	{
		public override void Up()
		{
            // Both paged procedures split the sort text into column and direction: 'Name DESC'
            // gives [Name] DESC, and 'U.Username' gives [U].[Username] through PARSENAME and
            // QUOTENAME; an empty sort uses Name ASC. ROW_NUMBER picks the page, so StartRow 20
            // and MaximumRows 10 keep rows 21 to 30, after a first result set holding the total
            // count. In GetDevicesGridPaged, a column containing Username gets a U. prefix to
            // reach the package owner, and the updater is joined as eu to keep the two apart.
            // There, OrganizationLocationId 0 matches null or 0, and a positive value matches
            // exactly.
            Execute.Sql(@"UPDATE ScheduleTasks
SET TaskType = 'TalleRex.EnterpriseServer.EmsComplianceReportTask, TalleRex.EnterpriseServer.Code'
WHERE TaskID = 'SCHEDULE_TASK_USERS_MFA_REPORT'

UPDATE ScheduleTaskViewConfiguration
SET [Description] = '~/DesktopModules/TalleRex/ScheduleTaskControls/EmsComplianceReportView.ascx'
WHERE TaskID = 'SCHEDULE_TASK_USERS_MFA_REPORT'

UPDATE UserSettings
SET SettingsName = 'EmsComplianceReportLetter'
WHERE SettingsName ='UsersMfaReportLetter'

IF NOT EXISTS (SELECT * FROM ScheduleTaskParameters WHERE TaskId='SCHEDULE_TASK_USERS_MFA_REPORT' AND ParameterID = 'INCLUDE_MFA_REPORT')
BEGIN
	INSERT INTO ScheduleTaskParameters
	VALUES('SCHEDULE_TASK_USERS_MFA_REPORT', 'INCLUDE_MFA_REPORT', 'Boolean', 'true', 2)
END
GO

IF NOT EXISTS (SELECT * FROM ScheduleTaskParameters WHERE TaskId='SCHEDULE_TASK_USERS_MFA_REPORT' AND ParameterID = 'INCLUDE_INTUNE_NOT_JOINED_REPORT')
BEGIN
	INSERT INTO ScheduleTaskParameters
	VALUES('SCHEDULE_TASK_USERS_MFA_REPORT', 'INCLUDE_INTUNE_NOT_JOINED_REPORT', 'Boolean', 'false', 3)
END
GO

IF NOT EXISTS (SELECT * FROM ScheduleTaskParameters WHERE TaskId='SCHEDULE_TASK_USERS_MFA_REPORT' AND ParameterID = 'INCLUDE_INTUNE_NOT_COMPLAINT_REPORT')
BEGIN
	INSERT INTO ScheduleTaskParameters
	VALUES('SCHEDULE_TASK_USERS_MFA_REPORT', 'INCLUDE_INTUNE_NOT_COMPLAINT_REPORT', 'Boolean', 'false', 4)
END
GO

IF NOT EXISTS (SELECT * FROM UserSettings WHERE SettingsName = 'EmsComplianceReportLetterCustomerLevel')
BEGIN
	INSERT INTO UserSettings
	VALUES(1, 'EmsComplianceReportLetterCustomerLevel', 'AipLabelId', ''),
	(1, 'EmsComplianceReportLetterCustomerLevel', 'CC', 'support@provider.example'),
	(1, 'EmsComplianceReportLetterCustomerLevel', 'EnableLetter', 'True'),
	(1, 'EmsComplianceReportLetterCustomerLevel', 'From', 'support@provider.example'),
	(1, 'EmsComplianceReportLetterCustomerLevel', 'HtmlBody', '<title></title> <style type=""text/css"">.Summary { background-color: ##ffffff; padding: 5px; }         .Summary .Header { padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }         .Summary A { color: ##0153A4; }         .Summary { font-family: Tahoma; font-size: 9pt; }         .Summary H1 { font-size: 1.7em; color: ##1F4978; border-bottom: dotted 3px ##efefef; }         .Summary H2 { font-size: 1.3em; color: ##1F4978; }          .Summary TABLE { border: solid 1px ##e5e5e5; }         .Summary TH,         .Summary TD.Label { padding: 5px; font-size: 8pt; font-weight: bold; background-color: ##f5f5f5; }         .Summary TD { padding: 8px; font-size: 9pt; }         .Summary UL LI { font-size: 1.1em; font-weight: bold; }         .Summary UL UL LI { font-size: 0.9em; font-weight: normal; } </style> <div class=""Summary""> <div class=""Header""> <p>Ems Compliance Report</p> </div>  <ad:if test=""#UsersMfaReportIncluded#""><p>Number of Users with non-compliant MFA: #NumberOfUsersWithNonCompliantMfa#</p></ad:if> <ad:if test=""#DevicesIntuneNotJoinedReportIncluded#""><p>Number of Devices Not Joined To Intune: #NumberOfDevicesIntuneNotJoined#</p></ad:if> <ad:if test=""#DevicesIntuneNotComplainReportIncluded#""><p>Number of Devices with Intune Not Compliant: #NumberOfDevicesIntuneNotComplaint#</p></ad:if>  </div>'),
	(1, 'EmsComplianceReportLetterCustomerLevel', 'Priority', 'Normal'),
	(1, 'EmsComplianceReportLetterCustomerLevel', 'Subject', 'Ems Compliance Report'),
	(1, 'EmsComplianceReportLetterCustomerLevel', 'TextBody', 'Ems Compliance Report  <ad:if test=""#UsersMfaReportIncluded#"">Number of Users with non-compliant MFA: #NumberOfUsersWithNonCompliantMfa#</ad:if> <ad:if test=""#DevicesIntuneNotJoinedReportIncluded#"">Number of Devices Not Joined To Intune: #NumberOfDevicesIntuneNotJoined#</ad:if> <ad:if test=""#DevicesIntuneNotComplainReportIncluded#"">Number of Devices with Intune Not Compliant: #NumberOfDevicesIntuneNotComplaint#</ad:if>')
END
GO

--add new column to table
IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'ExcludeFromIntuneCompliance' AND Object_ID = Object_ID(N'dbo.Device'))
BEGIN
	ALTER TABLE [dbo].[Device]
	ADD ExcludeFromIntuneCompliance BIT NOT NULL DEFAULT(0)
END
GO

IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'ExclusionReason' AND Object_ID = Object_ID(N'dbo.Device'))
BEGIN
	ALTER TABLE [dbo].[Device]
	ADD ExclusionReason NVARCHAR(1024) NULL
END
GO

IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'ExclusionReasonUpdatedBy' AND Object_ID = Object_ID(N'dbo.Device'))
BEGIN
	ALTER TABLE [dbo].[Device]
	ADD ExclusionReasonUpdatedBy int NULL
END
GO

IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'ExclusionReasonUpdatedOn' AND Object_ID = Object_ID(N'dbo.Device'))
BEGIN
	ALTER TABLE [dbo].[Device]
	ADD ExclusionReasonUpdatedOn datetime NULL
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDevice')
DROP PROCEDURE [dbo].[GetDevice]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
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
	D.UpdateInProcess,
	D.IntuneCompliantStatus,
	ISNULL(S.SettingName, S1.SettingName) as SettingName,
	D.ExcludeFromIntuneCompliance,
	D.ExclusionReason,
	D.ExclusionReasonUpdatedBy,
	D.ExclusionReasonUpdatedOn,
	u.FullName AS ExclusionReasonUpdatedByFullName
FROM Device D with (NOLOCK)
	JOIN DeviceSettingsView DS on DS.ID = D.ID
	JOIN DeviceItemView DI on DI.ID = D.ID
	LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings) as S ON D.SettingId IS NOT NULL AND S.Id=D.SettingId OR D.SettingId IS NULL AND S.Type = D.DeviceType AND S.ItemId=D.ItemID
	LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings WHERE ItemId IS NULL) as S1 ON S1.Type = D.DeviceType
	LEFT JOIN UsersDecrypted u with (NOLOCK) ON D.ExclusionReasonUpdatedBy = u.UserID
WHERE D.ID = @Id

EXEC CloseCYNEDEXKey
END
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDeviceByGuid')
DROP PROCEDURE [dbo].[GetDeviceByGuid]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetDeviceByGuid]	
(
	@DeviceGuid uniqueidentifier,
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
		OrganizationLocationId,
		D.DeviceType,
		D.SettingId,
		Settings=ISNULL(dbo.CYNEDEXDecryptString(D.Settings),D.Settings),
		D.IntuneCompliantStatus,
		ISNULL(S.SettingName, S1.SettingName) as SettingName,
		D.ExcludeFromIntuneCompliance,
		D.ExclusionReason,
		D.ExclusionReasonUpdatedBy,
		D.ExclusionReasonUpdatedOn,
		u.FullName AS ExclusionReasonUpdatedByFullName
	FROM Device D with (NOLOCK)
	JOIN DeviceItemView DI ON DI.ID=D.ID
	LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings) as S ON D.SettingId IS NOT NULL AND S.Id=D.SettingId OR D.SettingId IS NULL AND S.Type = D.DeviceType AND S.ItemId=D.ItemID
	LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings WHERE ItemId IS NULL) as S1 ON S1.Type = D.DeviceType
	LEFT JOIN UsersDecrypted u with (NOLOCK) ON D.ExclusionReasonUpdatedBy = u.UserID
	where Guid = @DeviceGuid

EXEC CloseCYNEDEXKey
END
GO




IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDevicesGridPaged')
DROP PROCEDURE [dbo].[GetDevicesGridPaged]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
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
	@OrganizationLocationId int,
    @SettingId int
)
AS
BEGIN
EXEC OpenCYNEDEXKey

IF CHARINDEX('Username',@FilterColumn) > 0
BEGIN
	SET @FilterColumn = 'U.' + @FilterColumn
END

IF CHARINDEX('Username',@SortColumn) > 0
BEGIN
	SET @SortColumn = 'U.' + @SortColumn
END

DECLARE @condition nvarchar(1000)
SET @condition = '(@ItemID = 0 OR D.ItemID = @ItemID) AND (@Deleted is NULL OR D.Deleted = @Deleted)AND (IT.ItemTypeID = 29)'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + ISNULL(QUOTENAME(PARSENAME(LTRIM(RTRIM(@FilterColumn)), 2)) + '.', '') + QUOTENAME(PARSENAME(LTRIM(RTRIM(@FilterColumn)), 1)) + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(Name LIKE @FilterValue OR U.Username LIKE @FilterValue)'
END

if @OrganizationLocationId = 0
BEGIN		
	SET @condition = @condition + ' AND (OrganizationLocationId is NULL OR OrganizationLocationId = 0) ' 
END
ELSE if @OrganizationLocationId > 0
BEGIN
	SET @condition = @condition + ' AND (OrganizationLocationId = ' + Cast(@OrganizationLocationId as nvarchar(MAX)) + ') ' 
END
IF @SettingId IS NOT NULL
BEGIN 
    SET @condition = @condition + ' AND (@SettingId IS NULL OR @SettingId IS NOT NULL AND (SettingId IS NOT NULL AND SettingId=@SettingId OR SettingId IS NULL AND DeviceType IN (SELECT Type From WinAgentSettings WHERE Id=@SettingId))) ' 
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'Name ASC'

DECLARE @SortDirection nvarchar(5)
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

DECLARE @orderBy nvarchar(300)
SET @orderBy = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection

DECLARE @fromSql nvarchar(1200)
SET @fromSql = '
FROM Device D with (NOLOCK)
LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings) as S ON D.SettingId IS NOT NULL AND S.Id=D.SettingId OR D.SettingId IS NULL AND S.Type = D.DeviceType AND S.ItemId=D.ItemID
LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings WHERE ItemId IS NULL) as S1 ON S1.Type = D.DeviceType
JOIN DeviceItemView DI ON DI.ID=D.ID
JOIN DeviceSettingsView ds ON ds.ID=D.ID
INNER JOIN ServiceItems AS SI with (NOLOCK) on SI.ItemID = D.ItemID
INNER JOIN Packages AS P with (NOLOCK) ON SI.PackageID = P.PackageID
INNER JOIN UsersDecrypted AS U with (NOLOCK) ON P.UserID = U.UserID
INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID 
LEFT JOIN UsersDecrypted eu with (NOLOCK) ON D.ExclusionReasonUpdatedBy = eu.UserID '


DECLARE @sql nvarchar(4000)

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
	SI.ItemName as ''OrganizationName'',
	ISNULL(S.SettingName, S1.SettingName) as SettingName,
    D.IntuneCompliantStatus,
	D.ExcludeFromIntuneCompliance,
	D.ExclusionReason,
	D.ExclusionReasonUpdatedBy,
	D.ExclusionReasonUpdatedOn,
	eu.FullName AS ExclusionReasonUpdatedByFullName
' +	@fromSql +'
	JOIN @Items I ON I.ID = D.ID
	ORDER BY ' + @orderBy

print @sql
	
exec sp_executesql @sql, N'@WithInfo bit, @Deleted bit, @ItemID int, @StartRow int, @MaximumRows int, @SettingId int, @FilterValue nvarchar(50)',
@WithInfo, @Deleted, @ItemID, @StartRow, @MaximumRows, @SettingId, @FilterValue

EXEC CloseCYNEDEXKey
END
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDevicesPaged')
DROP PROCEDURE [dbo].[GetDevicesPaged]
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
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
		SET @condition = @condition + ' AND ' + ISNULL(QUOTENAME(PARSENAME(LTRIM(RTRIM(@FilterColumn)), 2)) + '.', '') + QUOTENAME(PARSENAME(LTRIM(RTRIM(@FilterColumn)), 1)) + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + ' AND ' + '(Name LIKE @FilterValue)'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'Name ASC'

DECLARE @SortDirection nvarchar(5)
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

DECLARE @orderBy nvarchar(300)
SET @orderBy = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM Device D with (NOLOCK)
JOIN DeviceSettingsView DS ON DS.Id=D.Id
JOIN DeviceItemView DI ON DI.Id=D.Id 
LEFT JOIN UsersDecrypted u with (NOLOCK) ON D.ExclusionReasonUpdatedBy = u.UserID '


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
	D.UpdateInProcess,
	D.ExcludeFromIntuneCompliance,
	D.ExclusionReason,
	D.ExclusionReasonUpdatedBy,
	D.ExclusionReasonUpdatedOn,
	u.FullName AS ExclusionReasonUpdatedByFullName
' +	@fromSql +'
	JOIN @Items I ON I.ID = D.ID'

print @sql
	
exec sp_executesql @sql, N'@WithInfo bit, @Deleted bit, @ItemID int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
@WithInfo, @Deleted, @ItemID, @StartRow, @MaximumRows, @FilterValue

EXEC CloseCYNEDEXKey
END
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateDeviceExclusionReasonData')
DROP PROCEDURE [dbo].[UpdateDeviceExclusionReasonData]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[UpdateDeviceExclusionReasonData]
(
	@DeviceId int,
	@ExcludeFromIntuneCompliance bit,
	@ExclusionReason nvarchar(1024),
	@ExclusionReasonUpdatedBy int
)
AS
BEGIN
	UPDATE [dbo].[Device]
	SET ExcludeFromIntuneCompliance = @ExcludeFromIntuneCompliance,
		ExclusionReason = @ExclusionReason,
		ExclusionReasonUpdatedBy = @ExclusionReasonUpdatedBy,
		ExclusionReasonUpdatedOn = GETDATE()
	WHERE Id = @DeviceId
END
GO");
		}

		/// <summary>
		/// Down does nothing, so migrating below 3011 leaves the renamed settings, seeded rows,
		/// Device columns and recreated procedures in place.
		/// </summary>
		public override void Down()
		{
		}
	}
}
