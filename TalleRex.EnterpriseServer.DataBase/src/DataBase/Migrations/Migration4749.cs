/*
 * Folds several SQL Server provider versions into one Windows provider (1204) and one Linux
 * provider (375) in a single forward-only Up. Service items, services, and plan and package quotas
 * are first moved onto surviving IDs, with quota values merged per plan or package. Only then are
 * references to the retiring groups and providers deleted, and the groups themselves go last.
 * Remaining group, item type, quota, page and backup menu names lose their version numbers. Up
 * ends by creating the UsersDetailed view if it is absent and redefining GetServiceItemsPaged,
 * which returns rows StartRow+1 to StartRow+MaximumRows, so StartRow 20 with MaximumRows 10 gives
 * rows 21 to 30.
 */
using FluentMigrator;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 4749 places this class among the migrations. Each step in Up is a separate raw SQL
    /// batch, and their order matters: every table is cleared of references to retiring providers,
    /// item types, quotas or groups before the rows those references point at are deleted.
    /// </summary>
    [Migration(4749, "MS SQL Server provider consolidation: retire SQL Server 2012/2014/2019/2022/2025 groups; merge all Windows databases under MsSqlServer (GroupID 51) and Linux databases under MsSqlServerLinux (GroupID 54); remove version numbers from all keys")]
    public class Migration4749 : Migration
    {
        /// <summary>
        /// Assembly-qualified type name in the form type, assembly. It is spliced into an N''
        /// literal, so it must contain no single quote. It is written onto all seven Windows
        /// provider IDs, including the retiring ones, before those are deleted.
        /// </summary>
        private const string WindowsProviderType = "TalleRex.Core.Providers.Database.SqlServer.MsSqlServerWindows, TalleRex.Core.Providers.Database.SqlServer";
        /// <summary>
        /// Written only to the surviving Linux provider 375. No retiring Linux provider ID appears
        /// in this class, so Linux services keep their ProviderID.
        /// </summary>
        private const string UnixProviderType    = "TalleRex.Core.Providers.Database.SqlServer.MsSqlServerUnix, TalleRex.Core.Providers.Database.SqlServer";

        // ---------------------------------------------------------------
        // Provider IDs
        // ---------------------------------------------------------------

        private const int IdMsSql2012      = 209;
        /// <summary>
        /// This ID and the other non-surviving Windows IDs (209, 1206, 1207, 1208, 1209) must
        /// appear in every retiring-ID list in Up: the ProviderType update, the Services repoint,
        /// the ServiceDefaultProperties delete and the Providers delete. Leaving one out of the
        /// Services repoint would leave its services on a ProviderID that the later delete removes.
        /// </summary>
        private const int IdMsSql2014      = 1203;
        /// <summary>
        /// The one Windows provider that is kept. Every retiring Windows service is repointed here,
        /// it gets the DisplayName Microsoft SQL Server, and it is excluded from the
        /// ServiceDefaultProperties and Providers deletes.
        /// </summary>
        private const int IdMsSqlWin       = 1204;   // surviving Windows
        /// <summary>
        /// Its services hold items of item types 51 and 52. Those items are switched to 49 and 50
        /// by selecting through Services.ProviderID = 1206. That remap must therefore run before
        /// the Services update moves these services to 1204, because after the move the subquery
        /// would match nothing.
        /// </summary>
        private const int IdMsSql2017Win   = 1206;   // retiring
        /// <summary>
        /// Retiring: its services move to 1204, and its default properties and provider row are
        /// deleted.
        /// </summary>
        private const int IdMsSql2019      = 1207;
        /// <summary>
        /// Retiring, handled exactly like 1207.
        /// </summary>
        private const int IdMsSql2022      = 1208;
        /// <summary>
        /// Retiring, handled exactly like 1207 and 1208.
        /// </summary>
        private const int IdMsSql2025      = 1209;

        /// <summary>
        /// The Linux provider that is kept. Up only rewrites its ProviderType and sets its
        /// DisplayName to Microsoft SQL Server (Linux), and no service is moved onto it.
        /// </summary>
        private const int IdMsSqlUnix      = 375;    // surviving Linux

        // ---------------------------------------------------------------
        // ItemType IDs
        // ---------------------------------------------------------------

        private const int ItemTypeWinDb    = 49;
        /// <summary>
        /// Together with 49 above, these are the item types that Windows items converge on. User
        /// items of types 38, 40, 381, 385 and 389, and type-52 items under provider 1206, become
        /// 50. The matching database types become 49.
        /// </summary>
        private const int ItemTypeWinUser  = 50;
        /// <summary>
        /// This is item type 51, not resource group 51, which is a different table's ID used in the
        /// PackageResources and HostingPlanResources inserts. It is both a target, for database
        /// types 382, 386 and 390, and a source, since type-51 items under provider 1206 become 49.
        /// </summary>
        private const int ItemTypeUnixDb   = 51;
        /// <summary>
        /// Item type 52 mirrors 51 for users. It is the target for types 383, 387 and 391, and the
        /// source for provider 1206's user items, which become 50.
        /// </summary>
        private const int ItemTypeUnixUser = 52;

        // ---------------------------------------------------------------
        // Retiring group IDs
        // ---------------------------------------------------------------

        private const string RetiringGroups = "23, 46, 55, 56, 57";

        // ---------------------------------------------------------------

        public override void Up()
        {
            // ===============================================================
            // PROVIDERS — conform ProviderType
            // ===============================================================

            Execute.Sql($@"UPDATE [dbo].[Providers]
SET [ProviderType] = N'{WindowsProviderType}'
WHERE [ProviderID] IN ({IdMsSql2012}, {IdMsSql2014}, {IdMsSqlWin}, {IdMsSql2017Win}, {IdMsSql2019}, {IdMsSql2022}, {IdMsSql2025});");

            // Kept separate from the Windows update because the Linux ID takes the Unix type
            // string. Both updates run before any delete, and the DisplayName step after them
            // touches only the two surviving IDs.
            Execute.Sql($@"UPDATE [dbo].[Providers]
SET [ProviderType] = N'{UnixProviderType}'
WHERE [ProviderID] = {IdMsSqlUnix};");

            // ===============================================================
            // DISPLAY NAME — conform DisplayName on surviving providers
            // ===============================================================

            Execute.Sql($@"UPDATE [dbo].[Providers] SET [DisplayName] = N'Microsoft SQL Server'         WHERE [ProviderID] = {IdMsSqlWin};
UPDATE [dbo].[Providers] SET [DisplayName] = N'Microsoft SQL Server (Linux)' WHERE [ProviderID] = {IdMsSqlUnix};");

            // ===============================================================
            // SERVICE ITEMS — remap ItemTypeID to the surviving item types
            // ===============================================================

            // Windows database items from old MsSQL2017 Windows package
            Execute.Sql($@"UPDATE [dbo].[ServiceItems]
SET [ItemTypeID] = {ItemTypeWinDb}
WHERE [ItemTypeID] = {ItemTypeUnixDb}
  AND [ServiceID] IN (SELECT [ServiceID] FROM [dbo].[Services] WHERE [ProviderID] = {IdMsSql2017Win});

UPDATE [dbo].[ServiceItems]
SET [ItemTypeID] = {ItemTypeWinUser}
WHERE [ItemTypeID] = {ItemTypeUnixUser}
  AND [ServiceID] IN (SELECT [ServiceID] FROM [dbo].[Services] WHERE [ProviderID] = {IdMsSql2017Win});");

            // Windows items from other retiring Windows providers
            Execute.Sql($@"UPDATE [dbo].[ServiceItems] SET [ItemTypeID] = {ItemTypeWinDb}   WHERE [ItemTypeID] IN (37, 39);
UPDATE [dbo].[ServiceItems] SET [ItemTypeID] = {ItemTypeWinUser} WHERE [ItemTypeID] IN (38, 40);");

            // Item type IDs in this and the neighbouring batches are literals, not constants.
            // These remaps run before the services are repointed and before cleanup deletes
            // ServiceItemTypes by group. A row whose type is in none of these lists keeps its
            // ItemTypeID unchanged.
            Execute.Sql($@"UPDATE [dbo].[ServiceItems] SET [ItemTypeID] = {ItemTypeWinDb}   WHERE [ItemTypeID] IN (380, 384, 388);
UPDATE [dbo].[ServiceItems] SET [ItemTypeID] = {ItemTypeWinUser} WHERE [ItemTypeID] IN (381, 385, 389);");

            // Linux items
            Execute.Sql($@"UPDATE [dbo].[ServiceItems] SET [ItemTypeID] = {ItemTypeUnixDb}   WHERE [ItemTypeID] IN (382, 386, 390);
UPDATE [dbo].[ServiceItems] SET [ItemTypeID] = {ItemTypeUnixUser} WHERE [ItemTypeID] IN (383, 387, 391);");

            // ===============================================================
            // SERVICES
            //
            // Retiring Windows -> IdMsSqlWin
            // ===============================================================

            Execute.Sql($@"UPDATE [dbo].[Services]
SET [ProviderID] = {IdMsSqlWin}
WHERE [ProviderID] IN ({IdMsSql2012}, {IdMsSql2014}, {IdMsSql2017Win}, {IdMsSql2019}, {IdMsSql2022}, {IdMsSql2025});");

            // ===============================================================
            // HOSTINGPLANQUOTAS
            // ===============================================================

            Execute.Sql(@"
;WITH RetiringBestValues AS (
    SELECT
        HPQ.[PlanID],
        mapping.[SurvivingID],
        CASE WHEN MAX(CASE WHEN HPQ.[QuotaValue] = -1 THEN 1 ELSE 0 END) = 1
             THEN -1
             ELSE MAX(HPQ.[QuotaValue])
        END AS [BestValue]
    FROM [dbo].[HostingPlanQuotas] HPQ
    INNER JOIN (VALUES
        (218, 680), (470, 680), (790, 680), (1051, 680), (1058, 680),
        (219, 681), (471, 681), (791, 681), (1052, 681), (1059, 681),
        (221, 682), (472, 682), (792, 682), (1053, 682), (1060, 682),
        (225, 686), (476, 686), (796, 686), (1054, 686), (1061, 686),
        (222, 683), (473, 683), (793, 683), (1055, 683), (1062, 683),
        (223, 684), (474, 684), (794, 684), (1056, 684), (1063, 684),
        (224, 685), (475, 685), (795, 685), (1057, 685), (1064, 685)
    ) AS mapping([RetiringID], [SurvivingID]) ON HPQ.[QuotaID] = mapping.[RetiringID]
    GROUP BY HPQ.[PlanID], mapping.[SurvivingID]
)
MERGE [dbo].[HostingPlanQuotas] AS target
USING RetiringBestValues AS source
    ON target.[PlanID]   = source.[PlanID]
   AND target.[QuotaID]  = source.[SurvivingID]
WHEN MATCHED AND (
    source.[BestValue] = -1
    OR (target.[QuotaValue] <> -1 AND source.[BestValue] > target.[QuotaValue])
) THEN
    UPDATE SET target.[QuotaValue] = source.[BestValue]
WHEN NOT MATCHED BY TARGET THEN
    INSERT ([PlanID], [QuotaID], [QuotaValue])
    VALUES (source.[PlanID], source.[SurvivingID], source.[BestValue]);
");

            // ===============================================================
            // PACKAGEQUOTAS
            // ===============================================================

            Execute.Sql(@"
;WITH RetiringBestValues AS (
    SELECT
        PQ.[PackageID],
        mapping.[SurvivingID],
        CASE WHEN MAX(CASE WHEN PQ.[QuotaValue] = -1 THEN 1 ELSE 0 END) = 1
             THEN -1
             ELSE MAX(PQ.[QuotaValue])
        END AS [BestValue]
    FROM [dbo].[PackageQuotas] PQ
    INNER JOIN (VALUES
        (218, 680), (470, 680), (790, 680), (1051, 680), (1058, 680),
        (219, 681), (471, 681), (791, 681), (1052, 681), (1059, 681),
        (221, 682), (472, 682), (792, 682), (1053, 682), (1060, 682),
        (225, 686), (476, 686), (796, 686), (1054, 686), (1061, 686),
        (222, 683), (473, 683), (793, 683), (1055, 683), (1062, 683),
        (223, 684), (474, 684), (794, 684), (1056, 684), (1063, 684),
        (224, 685), (475, 685), (795, 685), (1057, 685), (1064, 685)
    ) AS mapping([RetiringID], [SurvivingID]) ON PQ.[QuotaID] = mapping.[RetiringID]
    GROUP BY PQ.[PackageID], mapping.[SurvivingID]
)
MERGE [dbo].[PackageQuotas] AS target
USING RetiringBestValues AS source
    ON target.[PackageID] = source.[PackageID]
   AND target.[QuotaID]   = source.[SurvivingID]
WHEN MATCHED AND (
    source.[BestValue] = -1
    OR (target.[QuotaValue] <> -1 AND source.[BestValue] > target.[QuotaValue])
) THEN
    UPDATE SET target.[QuotaValue] = source.[BestValue]
WHEN NOT MATCHED BY TARGET THEN
    INSERT ([PackageID], [QuotaID], [QuotaValue])
    VALUES (source.[PackageID], source.[SurvivingID], source.[BestValue]);
");

            // ===============================================================
            // CLEANUP
            // ===============================================================

            // 1. HostingPlanQuotas for retiring Quotas
            Execute.Sql($@"DELETE HPQ
FROM [dbo].[Quotas] Q
INNER JOIN [dbo].[HostingPlanQuotas] HPQ ON Q.[QuotaID] = HPQ.[QuotaID]
WHERE Q.[GroupID] IN ({RetiringGroups});");

            // 2. PackageResources — merge CalculateDiskSpace / CalculateBandwidth
            //    into surviving group 51 before deleting
            Execute.Sql($@"
INSERT INTO [dbo].[PackageResources] ([PackageID], [GroupID], [CalculateDiskSpace], [CalculateBandwidth])
SELECT
    PR.[PackageID],
    51,
    CAST(MAX(CAST(PR.[CalculateDiskSpace] AS TINYINT)) AS BIT),
    CAST(MAX(CAST(PR.[CalculateBandwidth] AS TINYINT)) AS BIT)
FROM [dbo].[PackageResources] PR
WHERE PR.[GroupID] IN ({RetiringGroups})
  AND NOT EXISTS (
      SELECT 1 FROM [dbo].[PackageResources] ex
      WHERE ex.[PackageID] = PR.[PackageID] AND ex.[GroupID] = 51
  )
GROUP BY PR.[PackageID];
");
            // This delete follows an insert that gives each package with rows in the retiring
            // groups, but no group 51 row yet, one group 51 row whose flags are the OR of its
            // retiring rows. The casts to TINYINT are needed because MAX does not accept BIT. For
            // example, rows with CalculateDiskSpace 1 and 0 and CalculateBandwidth 0 and 0 yield 1
            // and 0. A package that already has a group 51 row keeps its own flags, and its
            // retiring rows are simply removed here.
            Execute.Sql($@"DELETE FROM [dbo].[PackageResources] WHERE [GroupID] IN ({RetiringGroups});");

            // 3. PackageQuotas for retiring Quotas
            Execute.Sql($@"DELETE PQ
FROM [dbo].[Quotas] Q
INNER JOIN [dbo].[PackageQuotas] PQ ON Q.[QuotaID] = PQ.[QuotaID]
WHERE Q.[GroupID] IN ({RetiringGroups});");

            // 4. Quotas — NULL ItemTypeID reference, then delete
            Execute.Sql($@"UPDATE Q
SET Q.[ItemTypeID] = NULL
FROM [dbo].[ServiceItemTypes] SIT
INNER JOIN [dbo].[Quotas] Q ON SIT.[ItemTypeID] = Q.[ItemTypeID]
WHERE SIT.[GroupID] IN ({RetiringGroups});");

            // The two MERGE steps earlier carried values from the listed retiring quota IDs to
            // their surviving IDs, one per plan or package: -1 if any source row is -1, otherwise
            // the highest. For example, sources 5 and 9 against a target of 7 set 9, a target of
            // -1 stays -1, a missing target is inserted as 9, and a source result of -1 always
            // overwrites. The update just before this clears ItemTypeID on any quota pointing at a
            // retiring group's item type, including quotas outside those groups, before those item
            // types are deleted.
            Execute.Sql($@"DELETE FROM [dbo].[Quotas] WHERE [GroupID] IN ({RetiringGroups});");

            // 5. ServiceItemTypes
            Execute.Sql($@"DELETE FROM [dbo].[ServiceItemTypes] WHERE [GroupID] IN ({RetiringGroups});");

            // 6. ServiceDefaultProperties
            Execute.Sql($@"DELETE SDP
FROM [dbo].[Providers] P
INNER JOIN [dbo].[ServiceDefaultProperties] SDP ON P.[ProviderID] = SDP.[ProviderID]
WHERE P.[ProviderID] IN ({IdMsSql2012}, {IdMsSql2014}, {IdMsSql2017Win}, {IdMsSql2019}, {IdMsSql2022}, {IdMsSql2025});");

            // ===============================================================
            // PROVIDERS & RESOURCE GROUPS
            // ===============================================================

            Execute.Sql($@"DELETE FROM [dbo].[Providers]
WHERE [ProviderID] IN ({IdMsSql2012}, {IdMsSql2014}, {IdMsSql2017Win}, {IdMsSql2019}, {IdMsSql2022}, {IdMsSql2025});");

            // HostingPlanResources — merge CalculateDiskSpace / CalculateBandwidth
            Execute.Sql($@"
INSERT INTO [dbo].[HostingPlanResources] ([PlanID], [GroupID], [CalculateDiskSpace], [CalculateBandwidth])
SELECT
    HPR.[PlanID],
    51,
    CAST(MAX(CAST(HPR.[CalculateDiskSpace] AS TINYINT)) AS BIT),
    CAST(MAX(CAST(HPR.[CalculateBandwidth] AS TINYINT)) AS BIT)
FROM [dbo].[HostingPlanResources] HPR
WHERE HPR.[GroupID] IN ({RetiringGroups})
  AND NOT EXISTS (
      SELECT 1 FROM [dbo].[HostingPlanResources] ex
      WHERE ex.[PlanID] = HPR.[PlanID] AND ex.[GroupID] = 51
  )
GROUP BY HPR.[PlanID];
");

            // HostingPlanResources gets the same merge into group 51 as PackageResources, just
            // before this batch. The delete here therefore drops only rows already folded in,
            // except for plans that already had a group 51 row, whose flags stay as they were.
            // PackagesDiskspace and VirtualGroups rows for retiring groups are deleted without any
            // carry-over.
            Execute.Sql($@"DELETE FROM [dbo].[VirtualGroups]        WHERE [GroupID] IN ({RetiringGroups});
DELETE FROM [dbo].[HostingPlanResources] WHERE [GroupID] IN ({RetiringGroups});
DELETE FROM [dbo].[PackagesDiskspace]    WHERE [GroupID] IN ({RetiringGroups});");

            // This runs after every table that Up clears by group ID, so none of those tables
            // still names a retiring group. The renames that follow match on group names, not IDs.
            // Later steps also key on names or existence: quota names are rewritten by prefix with
            // REPLACE, the MsSQL.Databases quota is removed only if found, and quotas 687 and 787
            // are inserted only if absent. Re-running those parts therefore changes nothing
            // further.
            Execute.Sql($@"DELETE FROM [dbo].[ResourceGroups] WHERE [GroupID] IN ({RetiringGroups});");

            // ===============================================================
            // RESOURCE GROUPS — rename MsSQL2016 & MsSQL2017 -> MsSqlServer
            // ===============================================================

            Execute.Sql(@"UPDATE [dbo].[ResourceGroups] SET [GroupName] = N'MsSqlServer'      WHERE [GroupName] = N'MsSQL2016';
UPDATE [dbo].[ResourceGroups] SET [GroupName] = N'MsSqlServerLinux' WHERE [GroupName] = N'MsSQL2017';");

            // ===============================================================
            // SERVICE ITEM TYPES — consolidate
            // ===============================================================

            Execute.Sql(@"UPDATE [dbo].[ServiceItemTypes] SET [DisplayName] = N'MsSqlServerDatabase'      WHERE [DisplayName] = N'MsSQL2016Database';
UPDATE [dbo].[ServiceItemTypes] SET [DisplayName] = N'MsSqlServerUser'          WHERE [DisplayName] = N'MsSQL2016User';
UPDATE [dbo].[ServiceItemTypes] SET [DisplayName] = N'MsSqlServerLinuxDatabase' WHERE [DisplayName] IN (N'MsSQL2017Database', N'MsSQL2017UnixDatabase');
UPDATE [dbo].[ServiceItemTypes] SET [DisplayName] = N'MsSqlServerLinuxUser'     WHERE [DisplayName] IN (N'MsSQL2017User',     N'MsSQL2017UnixUser');");

            // ===============================================================
            // QUOTAS — rename key-names: remove version numbers
            //   MsSQL2016.X -> MsSqlServer.X
            //   MsSQL2017.X -> MsSqlServerLinux.X
            // (Databases row is dropped separately below)
            // ===============================================================

            Execute.Sql(@"UPDATE [dbo].[Quotas] SET [QuotaName] = REPLACE([QuotaName], N'MsSQL2016.', N'MsSqlServer.')      WHERE [QuotaName] LIKE N'MsSQL2016.%';
UPDATE [dbo].[Quotas] SET [QuotaName] = REPLACE([QuotaName], N'MsSQL2017.', N'MsSqlServerLinux.') WHERE [QuotaName] LIKE N'MsSQL2017.%';");

            // ===============================================================
            // QUOTAS — remove old MsSQL.Databases quota
            // ===============================================================

            Execute.Sql(@"DECLARE @OldId INT = (SELECT [QuotaID] FROM [dbo].[Quotas] WHERE [QuotaName] = N'MsSQL.Databases');
IF @OldId IS NOT NULL
BEGIN
    DELETE FROM [dbo].[HostingPlanQuotas] WHERE [QuotaID] = @OldId;
    DELETE FROM [dbo].[PackageQuotas]     WHERE [QuotaID] = @OldId;
    UPDATE [dbo].[Quotas] SET [ItemTypeID] = NULL WHERE [QuotaID] = @OldId;
    DELETE FROM [dbo].[Quotas]            WHERE [QuotaID] = @OldId;
END");

            // ===============================================================
            // PEERROLEMODULES — rename tab link names
            // ===============================================================

            Execute.Sql(@"UPDATE [dbo].[PeerRoleModules] SET [Page] = N'SpaceMsSqlServer'      WHERE [Page] = N'SpaceMsSql2016';
UPDATE [dbo].[PeerRoleModules] SET [Page] = N'SpaceMsSqlServerLinux' WHERE [Page] = N'SpaceMsSql2017';");

            // ===============================================================
            // SCHEDULETASKPARAMETERS — collapse menu in accordance
            // ===============================================================

            Execute.Sql(@"UPDATE [dbo].[ScheduleTaskParameters]
SET [DefaultValue] = N'MsSqlServer=SQL Server;MsSqlServerLinux=SQL Server (Linux);MySQL4=MySQL 4.0;MySQL4Unix=MySQL 4.0;MySQL5=MySQL 5.0;MySQL5Unix=MySQL 5.0;MySQL8=MySQL 8.0;MySQL8Unix=MySQL 8.0'
WHERE [TaskID] = N'SCHEDULE_TASK_BACKUP_DATABASE' AND [ParameterID] = N'DATABASE_GROUP';");

            // ===============================================================
            // QUOTAS — ShowServiceName
            // ===============================================================

            Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM [dbo].[Quotas] WHERE [QuotaID] = 687)
    INSERT INTO [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ItemTypeID], [HideQuota])
    VALUES (687, 51, 8, N'MsSqlServer.ShowServiceName', N'Show Service Name in Menu', 1, NULL, 0);

IF NOT EXISTS (SELECT 1 FROM [dbo].[Quotas] WHERE [QuotaID] = 787)
    INSERT INTO [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ItemTypeID], [HideQuota])
    VALUES (787, 54, 8, N'MsSqlServerLinux.ShowServiceName', N'Show Service Name in Menu', 1, NULL, 0);
");

            // ===============================================================
            // VIEW UsersDetailed 
            // ===============================================================

            Execute.Sql(
                @"IF NOT EXISTS (SELECT 1 FROM sys.views WHERE name = 'UsersDetailed' AND schema_id = SCHEMA_ID('dbo'))
EXEC('
CREATE VIEW [dbo].[UsersDetailed]
AS
SELECT U.UserID, U.RoleID, U.StatusID, U.LoginStatusID, U.SubscriberNumber, U.FailedLogins,
       U.OwnerID, U.Created, U.Changed, U.Comments, U.IsPeer, U.Username, U.FirstName,
       U.LastName, U.Email, U.CompanyName, U.FirstName + '' '' + U.LastName AS FullName,
       UP.Username AS OwnerUsername, UP.FirstName AS OwnerFirstName, UP.LastName AS OwnerLastName,
       UP.RoleID AS OwnerRoleID, UP.FirstName + '' '' + UP.LastName AS OwnerFullName,
       UP.Email AS OwnerEmail, UP.RoleID AS Expr1,
       (SELECT COUNT(PackageID) AS Expr1 FROM dbo.Packages AS P WHERE UserID = U.UserID) AS PackagesNumber,
       U.EcommerceEnabled
FROM dbo.Users AS U LEFT OUTER JOIN dbo.Users AS UP ON U.OwnerID = UP.UserID
')");

            // ===============================================================
            // PROCEDURE GetServiceItemsPaged
            // ===============================================================

            Execute.Sql(
                @"ALTER PROCEDURE [dbo].[GetServiceItemsPaged]
(
    @ActorID int,
    @PackageID int,
    @ItemTypeName nvarchar(200),
    @GroupName nvarchar(100) = NULL,
    @ServerID int,
    @ServiceID int = 0,
    @Recursive bit,
    @FilterColumn nvarchar(50) = '',
    @FilterValue nvarchar(50) = '',
    @SortColumn nvarchar(50),
    @StartRow int,
    @MaximumRows int
)
AS

-- check rights
IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

-- start
DECLARE @GroupID int
SELECT @GroupID = GroupID FROM ResourceGroups
WHERE GroupName = @GroupName

DECLARE @ItemTypeID int
SELECT @ItemTypeID = ItemTypeID FROM ServiceItemTypes
WHERE TypeName = @ItemTypeName
AND ((@GroupID IS NULL) OR (@GroupID IS NOT NULL AND GroupID = @GroupID))

DECLARE @condition nvarchar(800)
SET @condition = 'SI.ItemTypeID = @ItemTypeID
AND ((@Recursive = 0 AND P.PackageID = @PackageID)
        OR (@Recursive = 1 AND dbo.CheckPackageParent(@PackageID, P.PackageID) = 1))
AND ((@GroupID IS NULL) OR (@GroupID IS NOT NULL AND IT.GroupID = @GroupID))
AND (@ServerID = 0 OR (@ServerID > 0 AND S.ServerID = @ServerID))
AND (@ServiceID = 0 OR SI.ServiceID = @ServiceID)
'

IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
AND @FilterValue <> '' AND @FilterValue IS NOT NULL
SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'SI.ItemName ASC'

DECLARE @sql nvarchar(3500)

set @sql = '
SELECT COUNT(SI.ItemID) FROM Packages AS P
INNER JOIN ServiceItems AS SI ON P.PackageID = SI.PackageID
INNER JOIN UsersDetailed AS U ON P.UserID = U.UserID
INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
INNER JOIN Services AS S ON SI.ServiceID = S.ServiceID
WHERE ' + @condition + '

DECLARE @Items AS TABLE
(
    ItemID int
);

WITH TempItems AS (
    SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortColumn + ') as Row,
        SI.ItemID
    FROM Packages AS P
    INNER JOIN ServiceItems AS SI ON P.PackageID = SI.PackageID
    INNER JOIN UsersDetailed AS U ON P.UserID = U.UserID
    INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
    INNER JOIN Services AS S ON SI.ServiceID = S.ServiceID
    INNER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
    WHERE ' + @condition + '
)

INSERT INTO @Items
SELECT ItemID FROM TempItems
WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

SELECT
    SI.ItemID,
    SI.ItemName,
    SI.ItemTypeID,
    IT.TypeName,
    SI.ServiceID,
    SI.PackageID,
    SI.CreatedDate,
    RG.GroupName,

    -- packages
    P.PackageName,

    -- server
    ISNULL(SRV.ServerID, 0) AS ServerID,
    ISNULL(SRV.ServerName, '''') AS ServerName,
    ISNULL(SRV.Comments, '''') AS ServerComments,
    ISNULL(SRV.VirtualServer, 0) AS VirtualServer,

    -- user
    P.UserID,
    U.Username,
    U.FirstName,
    U.LastName,
    U.FullName,
    U.RoleID,
    U.Email
FROM @Items AS TSI
INNER JOIN ServiceItems AS SI ON TSI.ItemID = SI.ItemID
INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
INNER JOIN Packages AS P ON SI.PackageID = P.PackageID
INNER JOIN UsersDetailed AS U ON P.UserID = U.UserID
INNER JOIN Services AS S ON SI.ServiceID = S.ServiceID
INNER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
INNER JOIN ResourceGroups AS RG ON IT.GroupID = RG.GroupID


SELECT
    IP.ItemID,
    IP.PropertyName,
    IP.PropertyValue
FROM ServiceItemProperties AS IP
INNER JOIN @Items AS TSI ON IP.ItemID = TSI.ItemID'

exec sp_executesql @sql, N'@ItemTypeID int, @PackageID int, @GroupID int, @StartRow int, @MaximumRows int, @Recursive bit, @ServerID int, @ServiceID int, @FilterValue nvarchar(50)',
@ItemTypeID, @PackageID, @GroupID, @StartRow, @MaximumRows, @Recursive, @ServerID, @ServiceID, @FilterValue

RETURN
");
        }

        /// <summary>
        /// Performs no steps, so rolling back past this version leaves the merged values, the
        /// deleted providers, groups, item types and quotas, the view and the redefined procedure
        /// exactly as Up left them.
        /// </summary>
        public override void Down()
        {
        }
    }
}
