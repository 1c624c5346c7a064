/*
 * Replaces the DeviceDefender schema with AzureDefender tables in one forward-only SQL Server
 * script. Machines hang off Device and ExchangeOrganizations with cascading deletes, and tags, IPs
 * and per-machine recommendation and vulnerability rows hang off machines the same way.
 * Recommendations, threats and vulnerabilities are stored without an organization column and are
 * linked to machines through those per-machine rows. Every table and index creation sits behind an
 * existence check, so a rerun skips objects already present even if their columns differ. A view
 * that picks one machine row per device is then rebuilt and joined into the altered
 * GetDevicesGridPaged procedure.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// FluentMigrator applies migrations in ascending version order and records 4359 in its version
	/// table once Up succeeds, so later edits to this class are not rerun on databases that already
	/// applied it.
	/// </summary>
	[Migration(4359, "#12363: [Devices] Defender Recommendations and Vulnerability Data")]
    public class Migration4359 : Migration
	{
		/// <summary>
		/// The whole script goes through one Execute.Sql call; FluentMigrator's SQL Server
		/// processor splits the text on GO lines, so CREATE VIEW and ALTER PROCEDURE can each start
		/// their own batch as SQL Server requires. DROP TABLE fails while another table's foreign
		/// key still references it, so drops must keep referencing tables ahead of referenced ones,
		/// and creates run in the opposite order. AzureDefenderMachine is keyed by (Id, OrgItemId),
		/// so children carry both columns. The view keeps each non-null DeviceId's rows at its
		/// latest LastSeen; if all are null, MAX(Id) picks one, e.g. ids 'a' and 'b' give 'b'.
		/// </summary>
		public override void Up()
		{
			// GetDevicesGridPaged builds its WHERE text dynamically but binds most values through
			// sp_executesql parameters, with @FV carrying @FilterValue unchanged, so callers
			// supply any % wildcards. @SortColumn is blanked if it holds anything beyond letters,
			// digits, _ . , or space, then defaults to Name ASC; 'Username DESC' becomes
			// 'U.Username DESC'. FilterColumns split on ';' are bracketed with QUOTENAME.
			// OrganizationLocationId 0 selects unassigned devices, positive selects one location,
			// and negative adds no location filter. The first result set is the total count; the
			// second returns rows StartRow+1 to StartRow+MaximumRows, e.g. 20 and 10 give 21 to
			// 30, re-sorted.
			Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceDefenderMachineIp')
BEGIN
	DROP TABLE DeviceDefenderMachineIp;
END
GO
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceDefenderMachineTag')
BEGIN
	DROP TABLE DeviceDefenderMachineTag;
END
GO
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceDefenderRecommendationThreats')
BEGIN
DROP TABLE DeviceDefenderRecommendationThreats;
END
GO
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceDefenderRecommendationVulnerabilities')
BEGIN
DROP TABLE DeviceDefenderRecommendationVulnerabilities;
END
GO
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceDefenderRecommendation')
BEGIN
DROP TABLE DeviceDefenderRecommendation;
END
GO
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceDefenderVulnerability')
BEGIN
DROP TABLE DeviceDefenderVulnerability;
END
GO
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceDefenderMachine')
BEGIN
DROP TABLE DeviceDefenderMachine;
END
GO


IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureDefenderMachine')
BEGIN
	CREATE TABLE [dbo].[AzureDefenderMachine](
		Id varchar(64) NOT NULL,
		OrgItemId int NOT NULL,
		DeviceId int NULL,
		ComputerDnsName [nvarchar](max) NULL,
		FirstSeen datetime NULL,
		LastSeen datetime NULL,
		OsPlatform [nvarchar](max) NULL,
		OsProcessor [nvarchar](max) NULL,
		LastIpAddress [nvarchar](max) NULL,
		LastExternalIpAddress [nvarchar](max) NULL,
		OsBuild [nvarchar](max) NULL,
		HealthStatus [nvarchar](max) NULL,
		RbacGroupId  [nvarchar](max) NULL,
		RbacGroupName [nvarchar](max) NULL,
		RiskScore  [nvarchar](max) NULL,
		ExposureLevel  [nvarchar](max) NULL,
		IsAadJoined bit NOT NULL,
		AadDeviceId uniqueidentifier NULL,
		PRIMARY KEY (Id, OrgItemId),
		FOREIGN KEY (DeviceId) REFERENCES Device (Id) ON DELETE CASCADE,
		FOREIGN KEY([OrgItemId]) REFERENCES [dbo].[ExchangeOrganizations] ([ItemID])ON DELETE CASCADE
	)
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name='IX_AzureDefenderMachine_Id' AND object_id = OBJECT_ID('dbo.AzureDefenderMachine'))
BEGIN
CREATE INDEX IX_AzureDefenderMachine_Id ON [AzureDefenderMachine] (Id)
END
GO


IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name='IX_AzureDefenderMachine_DeviceId' AND object_id = OBJECT_ID('dbo.AzureDefenderMachine'))
BEGIN
	CREATE INDEX IX_AzureDefenderMachine_DeviceId ON [AzureDefenderMachine] ([DeviceId]);
END
GO


IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureDefenderMachineTag')
BEGIN
	CREATE TABLE [dbo].AzureDefenderMachineTag(
		Id int PRIMARY KEY NOT NULL IDENTITY(1,1),
		MachineId varchar(64) NOT NULL,
		OrgItemId int not null,
		Tag [nvarchar](max) NOT NULL,		
		FOREIGN KEY (MachineId, OrgItemId) REFERENCES [AzureDefenderMachine] (Id, OrgItemId) ON DELETE CASCADE
	)
END
GO


IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name='IX_AzureDefenderMachineTag_MachineId_OrgItemId' AND object_id = OBJECT_ID('dbo.AzureDefenderMachineTag'))
BEGIN
	CREATE INDEX IX_AzureDefenderMachineTag_MachineId_OrgItemId ON AzureDefenderMachineTag (MachineId, OrgItemId);
END
GO
IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name='IX_AzureDefenderMachineTag_MachineId' AND object_id = OBJECT_ID('dbo.AzureDefenderMachineTag'))
BEGIN
	CREATE INDEX IX_AzureDefenderMachineTag_MachineId ON AzureDefenderMachineTag (MachineId);
END
GO


IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureDefenderMachineIp')
BEGIN
	CREATE TABLE [dbo].AzureDefenderMachineIp(
		Id int PRIMARY KEY NOT NULL IDENTITY(1,1),
		MachineId varchar(64) NOT NULL,
		OrgItemId int not null,
		IpAddress [nvarchar](max) NULL,		
		MacAddress [nvarchar](max) NULL,
		Type [nvarchar](max) NULL,	
		OperationalStatus [nvarchar](max) NULL,	
		FOREIGN KEY (MachineId, OrgItemId) REFERENCES [AzureDefenderMachine] (Id, OrgItemId) ON DELETE CASCADE
	)
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name='IX_AzureDefenderMachineIp_MachineId_OrgItemId' AND object_id = OBJECT_ID('dbo.AzureDefenderMachineIp'))
BEGIN
	CREATE INDEX IX_AzureDefenderMachineIp_MachineId_OrgItemId ON AzureDefenderMachineIp (MachineId, OrgItemId);
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name='IX_AzureDefenderMachineIp_MachineId' AND object_id = OBJECT_ID('dbo.AzureDefenderMachineIp'))
BEGIN
	CREATE INDEX IX_AzureDefenderMachineIp_MachineId ON AzureDefenderMachineIp (MachineId);
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureDefenderRecommendation')
BEGIN
	CREATE TABLE [dbo].[AzureDefenderRecommendation](
		Id [varchar](64) PRIMARY KEY NOT NULL,
		Vendor [nvarchar](32) NULL,
		RecommendedProgram [nvarchar](32) NULL,
		RecommendedVendor [nvarchar](32) NULL,
		RecommendationCategory [nvarchar](32) NULL,
		SubCategory [nvarchar](32) NULL,
		SeverityScore float NOT NULL,
		ActiveAlert bit NOT NULL,
		RemediationType [nvarchar](32) NULL,
		[Status] [nvarchar](32) NULL,
		ConfigScoreImpact float NOT NULL,
		ExposureImpact float NOT NULL,
		NonProductivityImpactedAssets bigint NOT NULL
	)
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureDefenderRecommendationThreats')
BEGIN
	CREATE TABLE [dbo].[AzureDefenderRecommendationThreats](
		Id int PRIMARY KEY NOT NULL IDENTITY(1,1),
		RecommendationId [varchar](64) NOT NULL,
		Threat [nvarchar](64) NOT NULL,
		FOREIGN KEY (RecommendationId) REFERENCES [AzureDefenderRecommendation] (Id) ON DELETE CASCADE
	)
END
GO


IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureDefenderMachineRecommendation')
BEGIN
	CREATE TABLE [dbo].[AzureDefenderMachineRecommendation](
		Id int NOT NULL PRIMARY KEY IDENTITY(1,1),
		RecommendationId [varchar](64) NOT NULL,
		OrgItemId int NOT NULL,
		MachineId varchar(64) NOT NULL,
		ProductName [nvarchar](64) NULL,
		RecommendationName [nvarchar](256) NULL,
		Weaknesses bigint NOT NULL,
		RecommendedVersion [nvarchar](32) NULL,
		PublicExploit bit NOT NULL,
		TotalMachineCount bigint NOT NULL,
		ExposedMachinesCount bigint NOT NULL,
		RelatedComponent [nvarchar](64) NULL,	
		ResolvedAt datetime NULL,
		IsVulnerabilitiesLinked bit not NULL,
		FOREIGN KEY (MachineId, OrgItemId) REFERENCES [AzureDefenderMachine](Id, OrgItemId) ON DELETE CASCADE,
		FOREIGN KEY([OrgItemId]) REFERENCES [dbo].[ExchangeOrganizations] ([ItemID]),
		FOREIGN KEY(RecommendationId) REFERENCES [dbo].[AzureDefenderRecommendation] (Id)ON DELETE CASCADE,
	)
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name='IX_AzureDefenderMachineRecommendation_MachineId_OrgItemId' AND object_id = OBJECT_ID('dbo.AzureDefenderMachineRecommendation'))
BEGIN
	CREATE INDEX IX_AzureDefenderMachineRecommendation_MachineId_OrgItemId ON AzureDefenderMachineRecommendation (MachineId, OrgItemId);
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name='IX_AzureDefenderMachineRecommendation_MachineId' AND object_id = OBJECT_ID('dbo.AzureDefenderMachineRecommendation'))
BEGIN
	CREATE INDEX IX_AzureDefenderMachineRecommendation_MachineId ON AzureDefenderMachineRecommendation (MachineId);
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name='IX_AzureDefenderMachineRecommendation_Id' AND object_id = OBJECT_ID('dbo.AzureDefenderMachineRecommendation'))
BEGIN
	CREATE INDEX IX_AzureDefenderMachineRecommendation_Id ON AzureDefenderMachineRecommendation (Id);
END
GO




IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureDefenderVulnerability')
BEGIN
	CREATE TABLE [dbo].[AzureDefenderVulnerability](
		[Id] [varchar](20) PRIMARY KEY NOT NULL,
		[Name] [nvarchar](20) NULL,
		[Description] [nvarchar](max) NULL,
		[Severity] [int] NOT NULL,
		[CvssV3] [nvarchar](10) NULL,
		[ExposedMachines] [bigint] NOT NULL,
		[PublishedOn] [datetime] NULL,
		[UpdatedOn] [datetime] NULL,
		[PublicExploit] [bit] NOT NULL,
		[ExploitVerified] [bit] NOT NULL,
		[ExploitInKit] [bit] NOT NULL,
	)
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureDefenderMachineVulnerability')
BEGIN
	CREATE TABLE [dbo].[AzureDefenderMachineVulnerability](
		Id int NOT NULL PRIMARY KEY IDENTITY(1,1),
		VulnerabilityId [varchar](20) NOT NULL,
		OrgItemId int NOT NULL,
		MachineId varchar(64) NOT NULL,		
		ResolvedAt datetime NULL,
		FOREIGN KEY (MachineId, OrgItemId) REFERENCES [AzureDefenderMachine](Id, OrgItemId) ON DELETE CASCADE,
		FOREIGN KEY([OrgItemId]) REFERENCES [dbo].[ExchangeOrganizations] ([ItemID]),
		FOREIGN KEY(VulnerabilityId) REFERENCES [dbo].AzureDefenderVulnerability (Id)ON DELETE CASCADE,
	)
END
GO


IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name='IX_AzureDefenderMachineVulnerability_MachineId_OrgItemId' AND object_id = OBJECT_ID('dbo.AzureDefenderMachineVulnerability'))
BEGIN
	CREATE INDEX IX_AzureDefenderMachineVulnerability_MachineId_OrgItemId ON AzureDefenderMachineVulnerability (MachineId, OrgItemId);
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name='IX_AzureDefenderMachineVulnerability_MachineId' AND object_id = OBJECT_ID('dbo.AzureDefenderMachineVulnerability'))
BEGIN
	CREATE INDEX IX_AzureDefenderMachineVulnerability_MachineId ON AzureDefenderMachineVulnerability (MachineId);
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name='IX_AzureDefenderMachineVulnerability_Id' AND object_id = OBJECT_ID('dbo.AzureDefenderMachineVulnerability'))
BEGIN
	CREATE INDEX IX_AzureDefenderMachineVulnerability_Id ON AzureDefenderMachineVulnerability (Id);
END
GO


IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureDefenderRecommendationVulnerabilities')
BEGIN
CREATE TABLE [dbo].[AzureDefenderRecommendationVulnerabilities](
	Id int NOT NULL PRIMARY KEY IDENTITY(1,1),
	OrgItemId int NOT NULL,
	[RecommendationId] [varchar](64) NOT NULL,
	[VulnerabilityId] [varchar](20) NOT NULL,
	FOREIGN KEY([OrgItemId]) REFERENCES [dbo].[ExchangeOrganizations] ([ItemID])ON DELETE CASCADE,
	FOREIGN KEY([RecommendationId]) REFERENCES [dbo].[AzureDefenderRecommendation](Id)ON DELETE CASCADE,
	FOREIGN KEY(VulnerabilityId) REFERENCES [dbo].AzureDefenderVulnerability (Id)ON DELETE CASCADE,
)
END


IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name='IX_AzureDefenderRecommendationVulnerabilities_RecommendationId' AND object_id = OBJECT_ID('dbo.AzureDefenderRecommendationVulnerabilities'))
BEGIN
	CREATE INDEX IX_AzureDefenderRecommendationVulnerabilities_RecommendationId ON [AzureDefenderRecommendationVulnerabilities] ([RecommendationId]);
END
GO


IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name='IX_AzureDefenderRecommendationVulnerabilities_VulnerabilityId' AND object_id = OBJECT_ID('dbo.AzureDefenderRecommendationVulnerabilities'))
BEGIN
	CREATE INDEX IX_AzureDefenderRecommendationVulnerabilities_VulnerabilityId ON [AzureDefenderRecommendationVulnerabilities] (VulnerabilityId);
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'DeviceDefenderMachineDeviceLastSeen')
	DROP VIEW DeviceDefenderMachineDeviceLastSeen
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'AzureDefenderMachineDeviceLastSeen')
	DROP VIEW AzureDefenderMachineDeviceLastSeen
GO

CREATE VIEW AzureDefenderMachineDeviceLastSeen
as
SELECT d1.* 
FROM AzureDefenderMachine d1
JOIN (SELECT DeviceId, MAX(LastSeen) LastSeen, MAX(Id) as Id
FROM AzureDefenderMachine
WHERE DeviceId is not null
GROUP BY DeviceId) d2 ON d1.DeviceId = d2.DeviceId AND (d2.LastSeen IS NOT NULL AND d1.LastSeen = d2.LastSeen OR d2.LastSeen IS NULL AND d1.Id = d2.Id)
GO

ALTER PROCEDURE [dbo].[GetDevicesGridPaged]
(
	@ActorID int,
	@FilterColumns nvarchar(50) = '',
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

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID

IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

IF @SortColumn LIKE '%[^A-Za-z0-9_., ]%'
SET @SortColumn = ''

IF CHARINDEX('Username',@SortColumn) > 0
BEGIN
	SET @SortColumn = 'U.' + @SortColumn
END

DECLARE @condition nvarchar(1000)
SET @condition = '(Info IS NOT NULL OR DeviceUserId IS NOT NULL) AND (@ItemID = 0 OR D.ItemID = @ItemID) AND (@Deleted is NULL OR D.Deleted = @Deleted)AND (IT.ItemTypeID = 29)'

IF EXISTS (SELECT * FROM Users WHERE UserID=@ActorID AND IsPeer=1 AND ISNULL(PeerAllLocations, cast(1 as bit)) = 0)
	SET @condition = @condition + ' AND ISNULL(OrganizationLocationId, -1) IN (SELECT LocationId FROM PeerUserLocations WHERE UserId='+ Cast(@ActorID as nvarchar(MAX))+') ';

IF REPLACE(@FilterValue, '%', '') <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumns <> '' AND @FilterColumns IS NOT NULL
	    BEGIN
	        DECLARE @filterCondition varchar(200)
            SELECT @filterCondition = COALESCE(@filterCondition + ' OR ', '') + IIF(CHARINDEX('Username', value) > 0, 'U.' + QUOTENAME(value), QUOTENAME(value)) + ' LIKE @FV' FROM STRING_SPLIT(@FilterColumns, ';');
            SET @condition = @condition + ' AND (' + @filterCondition + ')'
        END
	ELSE
		SET @condition = @condition + ' AND ' + '(Name LIKE @FV OR CurrentUser LIKE @FV OR DeviceUser LIKE @FV OR FriendlyName LIKE @FV OR U.Username LIKE @FV)'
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

DECLARE @fromSql nvarchar(1200)
SET @fromSql = '
FROM Device D with (NOLOCK)
LEFT JOIN DeviceInfo with (NOLOCK) ON DeviceInfo.Id = D.ID
LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings) as S ON D.SettingId IS NOT NULL AND S.Id=D.SettingId OR D.SettingId IS NULL AND S.Type = D.DeviceType AND S.ItemId=D.ItemID
LEFT JOIN (SELECT Name as SettingName, Type FROM WinAgentSettings WHERE ItemId IS NULL) as S1 ON S1.Type = D.DeviceType
JOIN DeviceItemView DI ON DI.ID=D.ID
JOIN DeviceSettingsView ds ON ds.ID=D.ID
INNER JOIN ServiceItems AS SI on SI.ItemID = D.ItemID
INNER JOIN Packages AS P ON SI.PackageID = P.PackageID
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID 
LEFT JOIN UsersDecrypted eu ON D.ExclusionReasonUpdatedBy = eu.UserID
LEFT JOIN AzureDefenderMachineDeviceLastSeen defender ON defender.DeviceId = D.ID
'
DECLARE @sql nvarchar(MAX)
set @sql = '
SELECT COUNT(D.ID) ' + @fromSql + ' WHERE ' + @condition + '
DECLARE @Items AS TABLE
(
	ID int
);
WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortColumn + ') as Row, D.ID '
	+ @fromSql + ' WHERE ' + @condition + '
)

INSERT INTO @Items
SELECT ID FROM TempItems
WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows'

set @sql = @sql + '
SELECT
D.ID,
D.[Guid],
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
eu.FullName AS ExclusionReasonUpdatedByFullName,
D.IpGeolocationDataId,
defender.DefenderId as MsDefenderId
' +	@fromSql +'
JOIN @Items I ON I.ID = D.ID
ORDER BY ' + @SortColumn

exec sp_executesql @sql, N'@WithInfo bit, @Deleted bit, @ItemID int, @StartRow int, @MaximumRows int, @SettingId int, @FV nvarchar(128)',
@WithInfo, @Deleted, @ItemID, @StartRow, @MaximumRows, @SettingId, @FilterValue

EXEC CloseCYNEDEXKey
END
GO


");
		}

		/// <summary>
		/// The body is empty, so rolling back past 4359 runs no SQL and leaves the Azure tables,
		/// view and altered procedure in place.
		/// </summary>
		public override void Down()
		{
		}
    }
}
