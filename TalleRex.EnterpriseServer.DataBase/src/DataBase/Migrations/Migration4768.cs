/*
 * Moves the MySQL data in a SQL Server database off two old resource groups and onto one Windows
 * group and one Linux group, then replaces a scalar function that works out a package's allotted
 * disk space for each group. FluentMigrator calls Up once for this migration version. Up sends
 * three SQL batches, and the only state they share is the database tables themselves. The first
 * batch creates the new rows, points every dependent table at them, merges values that overlap,
 * and deletes the rows it replaced. The last two batches drop the function and create it again so
 * that its MySQL branches read the new quota ids.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The version number 4768 fixes where this step runs in the migration order, and
    /// FluentMigrator records it once applied so the step is not run again. The description's ids
    /// are the ones the script writes. Groups 11 and 53 are replaced by 150 (MySQL on Windows) and
    /// 151 (MySQLLinux). Providers 414 and 415 take over from the twelve old provider ids.
    /// </summary>
    [Migration(4768, "Consolidate MySQL providers: replace GroupIDs 11 and 53 with GroupID 150 (MySQL Windows) and 151 (MySQLLinux); ProviderIDs 414/415; migrate all existing customer data")]
    public class Migration4768 : Migration
    {
        /// <summary>
        /// Up is three SQL calls in a fixed order: the data script, then a conditional drop of the
        /// quota function, then its CREATE. CREATE FUNCTION must be the first statement in its
        /// batch, so it cannot share a call with the DROP or with the data script. The data script
        /// has to finish first because the new function reads quota ids 101500, 101502, 101510 and
        /// 101512, which only exist after step 1 has run.
        /// </summary>
        public override void Up()
        {
            // Every insert is guarded by a NOT EXISTS check, so rerunning after a partial failure
            // skips rows that were already written. Quota values are merged per plan or package:
            // old values 10 and 20 give 20, while 10 and -1 give -1. Disk space rows are summed,
            // so 300 MB under group 11 plus 200 MB under group 53 gives 500 under group 150.
            // Bandwidth rows for the same package and date are summed too, so 100 bytes sent plus
            // 40 bytes sent become one row of 140. The copies must run before the deletes near the
            // end, because those deletes remove the old rows the copies read from.
            Execute.Sql(@"
-- ========================================================================================================================
-- STEP 1: Pre-stage — create all new schema items.
--
-- All INSERTs are guarded with IF NOT EXISTS so this step is
-- safe to re-run if the migration was previously interrupted.
-- ========================================================================================================================


-- 1a. ResourceGroups: 150 = MySQL (Windows), 151 = MySQLLinux
IF NOT EXISTS (SELECT 1 FROM [dbo].[ResourceGroups] WHERE [GroupID] = 150)
    INSERT INTO [dbo].[ResourceGroups] ([GroupID], [GroupName], [GroupOrder], [GroupController], [ShowGroup])
    VALUES (150, N'MySQL', 12, N'TalleRex.EnterpriseServer.Code.DatabaseServers.DatabaseServerController', 1);

IF NOT EXISTS (SELECT 1 FROM [dbo].[ResourceGroups] WHERE [GroupID] = 151)
    INSERT INTO [dbo].[ResourceGroups] ([GroupID], [GroupName], [GroupOrder], [GroupController], [ShowGroup])
    VALUES (151, N'MySQLLinux', 13, N'TalleRex.EnterpriseServer.Code.DatabaseServers.DatabaseServerController', 1);


-- 1b. Providers: 414 = MySQL Windows (GroupID 150), 415 = MySQL Linux (GroupID 151)
IF NOT EXISTS (SELECT 1 FROM [dbo].[Providers] WHERE [ProviderID] = 414)
    INSERT INTO [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery])
    VALUES (414, 150, N'MySQL', N'MySQL Server', N'TalleRex.Core.Providers.Database.MySQL.MySqlServerWindows, TalleRex.Core.Providers.Database.MySQL', N'MySQL', NULL);

IF NOT EXISTS (SELECT 1 FROM [dbo].[Providers] WHERE [ProviderID] = 415)
    INSERT INTO [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery])
    VALUES (415, 151, N'MySQLUnix', N'MySQL Server (Unix)', N'TalleRex.Core.Providers.Database.MySQL.MySqlServerUnix, TalleRex.Core.Providers.Database.MySQL', N'MySQL', NULL);


-- 1c. ServiceDefaultProperties: default connection settings for the two new providers.
IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 414 AND [PropertyName] = N'ExternalAddress')
    INSERT INTO [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (414, N'ExternalAddress', N'localhost');
IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 414 AND [PropertyName] = N'InstallFolder')
    INSERT INTO [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (414, N'InstallFolder', N'%PROGRAMFILES%\MySQL\MySQL Server 8.0');
IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 414 AND [PropertyName] = N'InternalAddress')
    INSERT INTO [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (414, N'InternalAddress', N'localhost');
IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 414 AND [PropertyName] = N'Port')
    INSERT INTO [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (414, N'Port', N'3306');
IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 414 AND [PropertyName] = N'RootLogin')
    INSERT INTO [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (414, N'RootLogin', N'root');
IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 414 AND [PropertyName] = N'RootPassword')
    INSERT INTO [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (414, N'RootPassword', N'');

IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 415 AND [PropertyName] = N'ExternalAddress')
    INSERT INTO [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (415, N'ExternalAddress', N'localhost');
IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 415 AND [PropertyName] = N'InstallFolder')
    INSERT INTO [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (415, N'InstallFolder', N'/usr/bin');
IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 415 AND [PropertyName] = N'InternalAddress')
    INSERT INTO [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (415, N'InternalAddress', N'localhost');
IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 415 AND [PropertyName] = N'Port')
    INSERT INTO [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (415, N'Port', N'3306');
IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 415 AND [PropertyName] = N'RootLogin')
    INSERT INTO [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (415, N'RootLogin', N'root');
IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 415 AND [PropertyName] = N'RootPassword')
    INSERT INTO [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (415, N'RootPassword', N'');


-- 1d. ServiceItemTypes: Windows databases/users under GroupID 150, Linux under GroupID 151.
--     TypeName uses the current TalleRex.Providers.Base.Database namespace.
IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] = 396)
    INSERT INTO [dbo].[ServiceItemTypes] ([ItemTypeID], [GroupID], [DisplayName], [TypeName], [TypeOrder], [CalculateDiskSpace], [CalculateBandwidth], [Suspendable], [Disposable], [Searchable], [Importable], [Backupable])
    VALUES (396, 150, N'MySqlDatabase', N'TalleRex.Providers.Base.Database.SqlDatabase, TalleRex.Providers.Base', 17, 1, 0, 0, 1, 1, 1, 1);

IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] = 397)
    INSERT INTO [dbo].[ServiceItemTypes] ([ItemTypeID], [GroupID], [DisplayName], [TypeName], [TypeOrder], [CalculateDiskSpace], [CalculateBandwidth], [Suspendable], [Disposable], [Searchable], [Importable], [Backupable])
    VALUES (397, 150, N'MySqlUser', N'TalleRex.Providers.Base.Database.SqlUser, TalleRex.Providers.Base', 18, 0, 0, 0, 1, 1, 1, 1);

IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] = 398)
    INSERT INTO [dbo].[ServiceItemTypes] ([ItemTypeID], [GroupID], [DisplayName], [TypeName], [TypeOrder], [CalculateDiskSpace], [CalculateBandwidth], [Suspendable], [Disposable], [Searchable], [Importable], [Backupable])
    VALUES (398, 151, N'MySqlLinuxDatabase', N'TalleRex.Providers.Base.Database.SqlDatabaseUnix, TalleRex.Providers.Base', 17, 1, 0, 0, 1, 1, 1, 1);

IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] = 399)
    INSERT INTO [dbo].[ServiceItemTypes] ([ItemTypeID], [GroupID], [DisplayName], [TypeName], [TypeOrder], [CalculateDiskSpace], [CalculateBandwidth], [Suspendable], [Disposable], [Searchable], [Importable], [Backupable])
    VALUES (399, 151, N'MySqlLinuxUser', N'TalleRex.Providers.Base.Database.SqlUserUnix, TalleRex.Providers.Base', 18, 0, 0, 0, 1, 1, 1, 1);


-- 1e. Quotas: Windows (GroupID 150, prefix MySQL.) and Linux (GroupID 151, prefix MySQLLinux.)
--     QuotaTypeID: 1=Boolean  2=Count  3=Size (MB)
IF NOT EXISTS (SELECT 1 FROM [dbo].[Quotas] WHERE [QuotaID] = 101500)
    INSERT INTO [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ItemTypeID], [HideQuota])
    VALUES (101500, 150, 1, N'MySQL.Databases', N'Databases', 2, 396, NULL);
IF NOT EXISTS (SELECT 1 FROM [dbo].[Quotas] WHERE [QuotaID] = 101501)
    INSERT INTO [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ItemTypeID], [HideQuota])
    VALUES (101501, 150, 2, N'MySQL.Users', N'Users', 2, 397, NULL);
IF NOT EXISTS (SELECT 1 FROM [dbo].[Quotas] WHERE [QuotaID] = 101502)
    INSERT INTO [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ItemTypeID], [HideQuota])
    VALUES (101502, 150, 3, N'MySQL.MaxDatabaseSize', N'Max Database Size, MB', 3, NULL, NULL);
IF NOT EXISTS (SELECT 1 FROM [dbo].[Quotas] WHERE [QuotaID] = 101504)
    INSERT INTO [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ItemTypeID], [HideQuota])
    VALUES (101504, 150, 4, N'MySQL.Backup', N'Database Backups', 1, NULL, NULL);
IF NOT EXISTS (SELECT 1 FROM [dbo].[Quotas] WHERE [QuotaID] = 101505)
    INSERT INTO [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ItemTypeID], [HideQuota])
    VALUES (101505, 150, 5, N'MySQL.Restore', N'Database Restores', 1, NULL, NULL);
IF NOT EXISTS (SELECT 1 FROM [dbo].[Quotas] WHERE [QuotaID] = 101506)
    INSERT INTO [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ItemTypeID], [HideQuota])
    VALUES (101506, 150, 6, N'MySQL.Truncate', N'Database Truncate', 1, NULL, NULL);
IF NOT EXISTS (SELECT 1 FROM [dbo].[Quotas] WHERE [QuotaID] = 101507)
    INSERT INTO [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ItemTypeID], [HideQuota])
    VALUES (101507, 150, 13, N'MySQL.ShowServiceName', N'Show Service Name in Menu', 1, NULL, NULL);

IF NOT EXISTS (SELECT 1 FROM [dbo].[Quotas] WHERE [QuotaID] = 101510)
    INSERT INTO [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ItemTypeID], [HideQuota])
    VALUES (101510, 151, 1, N'MySQLLinux.Databases', N'Databases', 2, 398, NULL);
IF NOT EXISTS (SELECT 1 FROM [dbo].[Quotas] WHERE [QuotaID] = 101511)
    INSERT INTO [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ItemTypeID], [HideQuota])
    VALUES (101511, 151, 2, N'MySQLLinux.Users', N'Users', 2, 399, NULL);
IF NOT EXISTS (SELECT 1 FROM [dbo].[Quotas] WHERE [QuotaID] = 101512)
    INSERT INTO [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ItemTypeID], [HideQuota])
    VALUES (101512, 151, 3, N'MySQLLinux.MaxDatabaseSize', N'Max Database Size, MB', 3, NULL, NULL);
IF NOT EXISTS (SELECT 1 FROM [dbo].[Quotas] WHERE [QuotaID] = 101514)
    INSERT INTO [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ItemTypeID], [HideQuota])
    VALUES (101514, 151, 4, N'MySQLLinux.Backup', N'Database Backups', 1, NULL, NULL);
IF NOT EXISTS (SELECT 1 FROM [dbo].[Quotas] WHERE [QuotaID] = 101515)
    INSERT INTO [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ItemTypeID], [HideQuota])
    VALUES (101515, 151, 5, N'MySQLLinux.Restore', N'Database Restores', 1, NULL, NULL);
IF NOT EXISTS (SELECT 1 FROM [dbo].[Quotas] WHERE [QuotaID] = 101516)
    INSERT INTO [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ItemTypeID], [HideQuota])
    VALUES (101516, 151, 6, N'MySQLLinux.Truncate', N'Database Truncate', 1, NULL, NULL);
IF NOT EXISTS (SELECT 1 FROM [dbo].[Quotas] WHERE [QuotaID] = 101517)
    INSERT INTO [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ItemTypeID], [HideQuota])
    VALUES (101517, 151, 13, N'MySQLLinux.ShowServiceName', N'Show Service Name in Menu', 1, NULL, NULL);



-- ========================================================================================================================
-- STEP 2: Redirect existing Providers to new GroupIDs.
--
-- This retargets all legacy provider rows (5x Windows, 1x MySQL8 Windows,
-- 5x Linux, 1x MySQL8 Linux) to the new consolidated resource groups and
-- replaces their ProviderType with the new consolidated class name.
-- ========================================================================================================================
UPDATE [dbo].[Providers]
SET    [GroupID] = 150, [ProviderType] = N'TalleRex.Core.Providers.Database.MySQL.MySqlServerWindows, TalleRex.Core.Providers.Database.MySQL', [EditorControl] = N'MySQL'
WHERE  [ProviderID] IN (17, 30, 301, 302, 303, 372);

UPDATE [dbo].[Providers]
SET    [GroupID] = 151, [ProviderType] = N'TalleRex.Core.Providers.Database.MySQL.MySqlServerUnix, TalleRex.Core.Providers.Database.MySQL', [EditorControl] = N'MySQL'
WHERE  [ProviderID] IN (361, 362, 363, 364, 365, 373);



-- ========================================================================================================================
-- STEP 3: Update Services to use consolidated ProviderIDs.
--
-- Each managed-server service instance now points to either
-- ProviderID 414 (Windows) or 415 (Linux) instead of the
-- legacy version-specific IDs.
-- ========================================================================================================================
UPDATE [dbo].[Services] SET [ProviderID] = 414 WHERE [ProviderID] IN (17, 30, 301, 302, 303, 372);
UPDATE [dbo].[Services] SET [ProviderID] = 415 WHERE [ProviderID] IN (361, 362, 363, 364, 365, 373);



-- ========================================================================================================================
-- STEP 4: Remap ServiceItems to new ItemTypeIDs.
--
-- Customer databases and users carry an ItemTypeID that links
-- them to their resource group. Update to the new IDs created
-- in Step 1d, covering both the old GroupID 11 IDs (23/24/55/56)
-- and the old GroupID 53 IDs (372/373/374/375).
-- ============================================================
UPDATE [dbo].[ServiceItems] SET [ItemTypeID] = 396 WHERE [ItemTypeID] IN (23, 372);
UPDATE [dbo].[ServiceItems] SET [ItemTypeID] = 397 WHERE [ItemTypeID] IN (24, 373);
UPDATE [dbo].[ServiceItems] SET [ItemTypeID] = 398 WHERE [ItemTypeID] IN (55, 374);
UPDATE [dbo].[ServiceItems] SET [ItemTypeID] = 399 WHERE [ItemTypeID] IN (56, 375);



-- ========================================================================================================================
-- STEP 5: Migrate existing quota and resource data.
-- ========================================================================================================================

-- 5a. HostingPlanQuotas: map all old MySQL quota IDs to the new consolidated IDs.
--
--     Both the MySQL5 and MySQL8 versions of each quota (e.g. 68 and 1025 both
--     represent 'number of databases') collapse into a single new quota row.
--     Merge rule: if either source value was -1 (unlimited), the result is -1;
--     otherwise take the higher of the two values.
--
--     Old ID ranges:
--       68, 69, 70, 106, 107, 108          = GroupID 11 MySQL5 Windows quotas
--       1025, 1026, 1027, 1031, 1032, 1033 = GroupID 53 MySQL8 Windows quotas
--       1013, 1014, 1015, 1019, 1020, 1021 = GroupID 11 MySQL5 Linux quotas
--       1022, 1023, 1024, 1028, 1029, 1030 = GroupID 53 MySQL8 Linux quotas
INSERT INTO [dbo].[HostingPlanQuotas] ([PlanID], [QuotaID], [QuotaValue])
SELECT HPQ.[PlanID], m.[NewID],
    CASE WHEN MAX(CASE WHEN HPQ.[QuotaValue] = -1 THEN 1 ELSE 0 END) = 1
         THEN -1
         ELSE MAX(HPQ.[QuotaValue]) END
FROM [dbo].[HostingPlanQuotas] HPQ
INNER JOIN (VALUES
    -- MySQL5 Windows (GroupID 11) → MySQL Windows (GroupID 150)
    ( 68, 101500), ( 69, 101501), (106, 101502),
    ( 70, 101504), (107, 101505), (108, 101506),
    -- MySQL8 Windows (GroupID 53) → MySQL Windows (GroupID 150)  [merged with row above]
    (1025, 101500), (1026, 101501), (1031, 101502),
    (1027, 101504), (1032, 101505), (1033, 101506),
    -- MySQL5 Linux (GroupID 11) → MySQLLinux (GroupID 151)
    (1013, 101510), (1014, 101511), (1019, 101512),
    (1015, 101514), (1020, 101515), (1021, 101516),
    -- MySQL8 Linux (GroupID 53) → MySQLLinux (GroupID 151)  [merged with row above]
    (1022, 101510), (1023, 101511), (1028, 101512),
    (1024, 101514), (1029, 101515), (1030, 101516)
) AS m([OldID], [NewID]) ON HPQ.[QuotaID] = m.[OldID]
WHERE NOT EXISTS (
    SELECT 1 FROM [dbo].[HostingPlanQuotas] ex
    WHERE ex.[PlanID] = HPQ.[PlanID] AND ex.[QuotaID] = m.[NewID])
GROUP BY HPQ.[PlanID], m.[NewID];


-- 5b. PackageQuotas: same merge logic as HostingPlanQuotas above.
INSERT INTO [dbo].[PackageQuotas] ([PackageID], [QuotaID], [QuotaValue])
SELECT PQ.[PackageID], m.[NewID],
    CASE WHEN MAX(CASE WHEN PQ.[QuotaValue] = -1 THEN 1 ELSE 0 END) = 1
         THEN -1
         ELSE MAX(PQ.[QuotaValue]) END
FROM [dbo].[PackageQuotas] PQ
INNER JOIN (VALUES
    ( 68, 101500), ( 69, 101501), (106, 101502),
    ( 70, 101504), (107, 101505), (108, 101506),
    (1025, 101500), (1026, 101501), (1031, 101502),
    (1027, 101504), (1032, 101505), (1033, 101506),
    (1013, 101510), (1014, 101511), (1019, 101512),
    (1015, 101514), (1020, 101515), (1021, 101516),
    (1022, 101510), (1023, 101511), (1028, 101512),
    (1024, 101514), (1029, 101515), (1030, 101516)
) AS m([OldID], [NewID]) ON PQ.[QuotaID] = m.[OldID]
WHERE NOT EXISTS (
    SELECT 1 FROM [dbo].[PackageQuotas] ex
    WHERE ex.[PackageID] = PQ.[PackageID] AND ex.[QuotaID] = m.[NewID])
GROUP BY PQ.[PackageID], m.[NewID];


-- 5c. PackageResources: both GroupID 11 and 53 are treated as Windows-only,
--     so all rows consolidate into GroupID 150. Where a package had rows in
--     both old groups, take MAX of each flag (i.e. calculate if either did).
INSERT INTO [dbo].[PackageResources] ([PackageID], [GroupID], [CalculateDiskSpace], [CalculateBandwidth])
SELECT PR.[PackageID], 150,
    CAST(MAX(CAST(PR.[CalculateDiskSpace] AS tinyint)) AS bit),
    CAST(MAX(CAST(PR.[CalculateBandwidth] AS tinyint)) AS bit)
FROM [dbo].[PackageResources] PR WHERE PR.[GroupID] IN (11, 53)
  AND NOT EXISTS (SELECT 1 FROM [dbo].[PackageResources] ex WHERE ex.[PackageID] = PR.[PackageID] AND ex.[GroupID] = 150)
GROUP BY PR.[PackageID];


-- 5d. HostingPlanResources: same consolidation as PackageResources.
INSERT INTO [dbo].[HostingPlanResources] ([PlanID], [GroupID], [CalculateDiskSpace], [CalculateBandwidth])
SELECT HPR.[PlanID], 150,
    CAST(MAX(CAST(HPR.[CalculateDiskSpace] AS tinyint)) AS bit),
    CAST(MAX(CAST(HPR.[CalculateBandwidth] AS tinyint)) AS bit)
FROM [dbo].[HostingPlanResources] HPR WHERE HPR.[GroupID] IN (11, 53)
  AND NOT EXISTS (SELECT 1 FROM [dbo].[HostingPlanResources] ex WHERE ex.[PlanID] = HPR.[PlanID] AND ex.[GroupID] = 150)
GROUP BY HPR.[PlanID];


-- 5e. VirtualGroups: assign GroupID 150 or 151 based on which provider (414=Windows,
--     415=Linux) the managed server is actually running. This runs after Step 3 so
--     Services.ProviderID already reflects the new consolidated IDs.
INSERT INTO [dbo].[VirtualGroups] ([ServerID], [GroupID], [DistributionType], [BindDistributionToPrimary])
SELECT DISTINCT VG.[ServerID], 150, VG.[DistributionType], VG.[BindDistributionToPrimary]
FROM   [dbo].[VirtualGroups] VG
INNER JOIN [dbo].[Services] S ON S.[ServerID] = VG.[ServerID] AND S.[ProviderID] = 414
WHERE  VG.[GroupID] IN (11, 53)
  AND  NOT EXISTS (SELECT 1 FROM [dbo].[VirtualGroups] ex WHERE ex.[ServerID] = VG.[ServerID] AND ex.[GroupID] = 150);

INSERT INTO [dbo].[VirtualGroups] ([ServerID], [GroupID], [DistributionType], [BindDistributionToPrimary])
SELECT DISTINCT VG.[ServerID], 151, VG.[DistributionType], VG.[BindDistributionToPrimary]
FROM   [dbo].[VirtualGroups] VG
INNER JOIN [dbo].[Services] S ON S.[ServerID] = VG.[ServerID] AND S.[ProviderID] = 415
WHERE  VG.[GroupID] IN (11, 53)
  AND  NOT EXISTS (SELECT 1 FROM [dbo].[VirtualGroups] ex WHERE ex.[ServerID] = VG.[ServerID] AND ex.[GroupID] = 151);


-- 5f. PackagesDiskspace: sum disk usage from both old groups into GroupID 150.
INSERT INTO [dbo].[PackagesDiskspace] ([PackageID], [GroupID], [DiskSpace])
SELECT PD.[PackageID], 150, SUM(PD.[DiskSpace])
FROM   [dbo].[PackagesDiskspace] PD WHERE  PD.[GroupID] IN (11, 53)
  AND  NOT EXISTS (SELECT 1 FROM [dbo].[PackagesDiskspace] ex WHERE ex.[PackageID] = PD.[PackageID] AND ex.[GroupID] = 150)
GROUP BY PD.[PackageID];


-- 5g. PackagesBandwidth: consolidate GroupID 11 and 53 both into GroupID 150.
--     The PK is (PackageID, GroupID, LogDate), so a server that had data from
--     both old groups on the same date needs a careful merge rather than a rename.
--
--     Step 1: rename GroupID 11 → 150 (no conflicts exist yet).
UPDATE [dbo].[PackagesBandwidth] SET [GroupID] = 150 WHERE [GroupID] = 11;
--     Step 2: for GroupID 53 rows that would collide (same PackageID + LogDate
--             already exists under GroupID 150), add their bandwidth onto it.
UPDATE dest
SET    dest.[BytesSent]     = dest.[BytesSent]     + src.[BytesSent],
       dest.[BytesReceived] = dest.[BytesReceived] + src.[BytesReceived]
FROM   [dbo].[PackagesBandwidth] dest
INNER JOIN [dbo].[PackagesBandwidth] src
    ON src.[PackageID] = dest.[PackageID] AND src.[LogDate] = dest.[LogDate]
WHERE  dest.[GroupID] = 150 AND src.[GroupID] = 53;
--     Step 3: delete the GroupID 53 rows that were just merged in.
DELETE src
FROM   [dbo].[PackagesBandwidth] src
INNER JOIN [dbo].[PackagesBandwidth] dest
    ON dest.[PackageID] = src.[PackageID] AND dest.[LogDate] = src.[LogDate]
WHERE  src.[GroupID] = 53 AND dest.[GroupID] = 150;
--     Step 4: rename any remaining GroupID 53 rows (no date conflict) → 150.
UPDATE [dbo].[PackagesBandwidth] SET [GroupID] = 150 WHERE [GroupID] = 53;


-- 5h. Servers.PrimaryGroupID: both old groups map to Windows, so set all to 150.
UPDATE [dbo].[Servers] SET [PrimaryGroupID] = 150 WHERE [PrimaryGroupID] IN (11, 53);



-- ========================================================================================================================
-- STEP 6: Miscellaneous reference updates.
-- ========================================================================================================================

-- 6a. PeerRoleModules: normalise legacy page names to the consolidated page names.
UPDATE [dbo].[PeerRoleModules] SET [Page] = N'SpaceMySQL'
WHERE  [Page] IN (N'SpaceMySql5', N'SpaceMySql8');

UPDATE [dbo].[PeerRoleModules] SET [Page] = N'SpaceMySQLLinux'
WHERE  [Page] IN (N'SpaceMySql5Unix', N'SpaceMySql8Unix', N'SpaceMySql5Linux', N'SpaceMySql8Linux', N'SpaceMySqlLinux');


-- 6b. Backup task: add MySQLLinux as a selectable database group.
UPDATE [dbo].[ScheduleTaskParameters]
SET    [DefaultValue] = N'MsSqlServer = SQL Server;MsSqlServerLinux = SQL Server (Linux);MySQL = MySQL;MySQLLinux = MySQL (Linux)'
WHERE  [TaskID] = N'SCHEDULE_TASK_BACKUP_DATABASE' AND [ParameterID] = N'DATABASE_GROUP';



-- ========================================================================================================================
-- STEP 7: Cleanup — remove all old rows in safe dependency order.
-- ========================================================================================================================

-- 7a. Remove old quota assignments from hosting plans and packages.
DELETE FROM [dbo].[HostingPlanQuotas] WHERE [QuotaID] IN (
    68,   69,   70,   106,  107,  108,
    1025, 1026, 1027, 1031, 1032, 1033,
    1013, 1014, 1015, 1019, 1020, 1021,
    1022, 1023, 1024, 1028, 1029, 1030);

DELETE FROM [dbo].[PackageQuotas] WHERE [QuotaID] IN (
    68,   69,   70,   106,  107,  108,
    1025, 1026, 1027, 1031, 1032, 1033,
    1013, 1014, 1015, 1019, 1020, 1021,
    1022, 1023, 1024, 1028, 1029, 1030);


-- 7b. Remove old quota definitions.
--     Null out ItemTypeID FK first to avoid FK violations on the subsequent delete.
UPDATE [dbo].[Quotas] SET [ItemTypeID] = NULL WHERE [GroupID] IN (11, 53);
DELETE FROM [dbo].[Quotas] WHERE [GroupID] IN (11, 53);


-- 7c. Remove old ServiceItemTypes.
DELETE FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] IN (23, 24, 55, 56, 372, 373, 374, 375);


-- 7d. Remove old resource and disk usage rows.
DELETE FROM [dbo].[PackageResources]     WHERE [GroupID] IN (11, 53);
DELETE FROM [dbo].[HostingPlanResources] WHERE [GroupID] IN (11, 53);
DELETE FROM [dbo].[VirtualGroups]        WHERE [GroupID] IN (11, 53);
DELETE FROM [dbo].[PackagesDiskspace]    WHERE [GroupID] IN (11, 53);


-- 7e. Remove old provider configuration rows.
DELETE FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] IN (17, 30, 301, 302, 303, 361, 362, 363, 364, 365, 372, 373);
DELETE FROM [dbo].[Providers]                WHERE [ProviderID] IN (17, 30, 301, 302, 303, 361, 362, 363, 364, 365, 372, 373);


-- 7f. Remove old ResourceGroups.
--     Safety net: redirect any provider that was not in the known ID list above
--     (e.g. a custom provider row added outside this migration) to avoid FK failure.
UPDATE [dbo].[Providers] SET [GroupID] = 150 WHERE [GroupID] = 11;
UPDATE [dbo].[Providers] SET [GroupID] = 151 WHERE [GroupID] = 53;
DELETE FROM [dbo].[ResourceGroups] WHERE [GroupID] IN (11, 53);
");
            
            // ========================================================================================================================
            // STEP 8: Recreate functions
            // ========================================================================================================================
            
            // 8a. GetPackageGroupAllocatedQuota function
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'FN' AND name = 'GetPackageGroupAllocatedQuota')
    DROP FUNCTION [dbo].[GetPackageGroupAllocatedQuota]");

            // Returns the disk space allotted to a package for one resource group, in megabytes.
            // -1 means unlimited. Groups marked unknown return 0, and a NULL result becomes 0 on
            // the way out. A group id that matches no branch keeps the starting value -1 and is
            // reported as unlimited. Some tests start with a plain IF rather than ELSE IF, so the
            // chain restarts at groups 1, 2, 3, 7 and 8. Each id still matches only one branch.
            // For groups 150 and 151 the result is size × count: 5 databases at 100 MB give 500.
            // If either quota is -1 the result is -1, and a zero in either gives 0. For groups 140
            // and 141 the log size is added to each database first: (100 + 50) × 3 = 450. For
            // group 30 the quota is read as GB and converted only when positive, so 20 becomes
            // 20480 and -1 stays -1. For group 44, -1 in either gives -1. Otherwise the two
            // storage quotas are added: 200 + 300 = 500. The -1 check comes before ISNULL so that
            // "unlimited" is returned untouched and never folded into 0.
            Execute.Sql(@"CREATE FUNCTION [dbo].[GetPackageGroupAllocatedQuota]
(
    @PackageID int,
    @ResourceGroupId int
)
RETURNS int
AS
BEGIN
    DECLARE @Result int = -1

	--variables
    DECLARE @DBSize int,
        @DBLogSize int,
        @DBCount int,
        @UnixDBCount int,
        @UnixDBSize int

    IF @ResourceGroupId = 1 -- OS
    BEGIN
        SET @Result = dbo.GetPackageAllocatedQuota(@PackageID, 52) --OS.Diskspace
    END

    IF @ResourceGroupId = 2 -- WEB (WebSites)
    BEGIN
        SET @Result = 0 -- Should be null. Because it's already exist on the OS, so it's already calculated
    END

    IF @ResourceGroupId = 3 -- FTP
    BEGIN
        SET @Result = 0 --unknown
    END

    ELSE IF @ResourceGroupId = 4 -- Mail
    BEGIN
        SET @Result = dbo.GetPackageAllocatedQuota(@PackageID, 40) -- Mail.MaxBoxSize 
    END

--    ELSE IF @ResourceGroupId = 5 -- MsSQL2000
--    BEGIN
--        SET @DBSize    = dbo.GetPackageAllocatedQuota(@PackageID, 41)  --  MsSQL2000.MaxDatabaseSize 
--        SET @DBLogSize = dbo.GetPackageAllocatedQuota(@PackageID, 204) -- MsSQL2000.MaxLogSize
--        SET @DBCount   = dbo.GetPackageAllocatedQuota(@PackageID, 3) --MsSQL2000.Databases
--
--        IF (@DBCount = -1 OR @DBLogSize = -1 OR @DBSize = -1)
--        SET @Result = -1 --unlimited
--        ELSE
--        SET @Result = (@DBSize + @DBLogSize) * @DBCount
--    END

--    ELSE IF @ResourceGroupId = 6 -- MySQL4
--    BEGIN
--        SET @UnixDBCount = dbo.GetPackageAllocatedQuota(@PackageID, 1010) -- MySQL4Unix.Databases  
--        SET @UnixDBSize  = dbo.GetPackageAllocatedQuota(@PackageID, 204)  -- MySQL4Unix.MaxDatabaseSize 
--        SET @DBCount     = dbo.GetPackageAllocatedQuota(@PackageID, 2)    -- MySQL4.Databases  
--        SET @DBSize      = dbo.GetPackageAllocatedQuota(@PackageID, 103)  -- MySQL4.MaxDatabaseSize 
--
--        IF (
--            ((@DBSize = -1 OR @DBCount = -1) AND @UnixDBSize = 0 AND @UnixDBCount = 0) OR
--            ((@UnixDBSize = -1 OR @UnixDBCount = -1) AND @DBSize = 0 AND @DBCount = 0))
--            SET @Result = -1 --unlimited
--        ELSE
--        SET @Result = (@DBSize * @DBCount) + (@UnixDBSize * @UnixDBCount)
--    END

    IF @ResourceGroupId = 7 -- DNS
    BEGIN
        SET @Result = 0 --unknown
    END

    IF @ResourceGroupId = 8 -- Statistics
    BEGIN
        SET @Result = 0 --unknown
    END

--    ELSE IF @ResourceGroupId = 10 -- MsSQL2005
--    BEGIN
--        SET @DBSize    = dbo.GetPackageAllocatedQuota(@PackageID, 64)  --  MsSQL2005.MaxDatabaseSize 
--        SET @DBLogSize = dbo.GetPackageAllocatedQuota(@PackageID, 203) -- MsSQL2005.MaxLogSize
--        SET @DBCount   = dbo.GetPackageAllocatedQuota(@PackageID, 62) --MsSQL2005.Databases
--
--        IF (@DBCount = -1 OR @DBLogSize = -1 OR @DBSize = -1)
--        SET @Result = -1 --unlimited
--        ELSE
--        SET @Result = (@DBSize + @DBLogSize) * @DBCount
--    END

--	ELSE IF @ResourceGroupId = 11 -- MySQL5
--	BEGIN
--		SET @UnixDBCount = dbo.GetPackageAllocatedQuota(@PackageID,1013)  --  MySQL5Unix.Databases  
--		SET @UnixDBSize = dbo.GetPackageAllocatedQuota(@PackageID,106) -- MySQL5Unix.MaxDatabaseSize 
--		SET @DBCount = dbo.GetPackageAllocatedQuota(@PackageID,68)  --  MySQL5.Databases  
--		SET @DBSize = dbo.GetPackageAllocatedQuota(@PackageID,1019) -- MySQL5.MaxDatabaseSize 
--
--		IF(
--			((@DBSize = -1 OR @DBCount = -1) AND @UnixDBSize = 0 AND @UnixDBCount = 0) OR 
--			((@UnixDBSize = -1 OR @UnixDBCount = -1) AND @DBSize = 0 AND @DBCount = 0) )
--		SET @Result = -1 --unlimited
--		ELSE
--		SET @Result = (@DBSize*@DBCount)+(@UnixDBSize*@UnixDBCount)
--	END

    ELSE IF @ResourceGroupId = 12 -- Exchange
    BEGIN
        SET @Result = dbo.GetPackageAllocatedQuota(@PackageID, 77) -- Exchange2007.DiskSpace
    END

    ELSE IF @ResourceGroupId = 13 -- Hosted Organizations. using Exchange2007.DiskSpace because of C# code. Maybe need to refactoring
    BEGIN
        DECLARE @ExchangeDiskSpace          int = dbo.GetPackageAllocatedQuota(@PackageID, 77) --Exhange diskspace
        DECLARE @SharepoitSpace             int = dbo.GetPackageAllocatedQuota(@PackageID, 208) -- SharePoint Server
        DECLARE @HostedSharePointEnterprise int = dbo.GetPackageAllocatedQuota(@PackageID, 551) -- HostedSharePointEnterprise.MaxStorage

        SET @Result = 0

        IF (@ExchangeDiskSpace > 0)
            SET @Result = @Result + @ExchangeDiskSpace

        IF (@SharepoitSpace > 0)
            SET @Result = @Result + @SharepoitSpace

        IF (@HostedSharePointEnterprise > 0)
            SET @Result = @Result + @HostedSharePointEnterprise
    END

    ELSE IF @ResourceGroupId = 20 -- Sharepoint  Server
    BEGIN
        SET @Result = dbo.GetPackageAllocatedQuota(@PackageID, 208) -- HostedSharePoint.MaxStorage
    END

--    ELSE IF @ResourceGroupId = 21 -- Hosted CRM
--    BEGIN
--        SET @Result = dbo.GetPackageAllocatedQuota(@PackageID, 460) -- HostedCRM.MaxDatabaseSize
--    END

--    ELSE IF @ResourceGroupId = 22 -- MsSQL2008
--    BEGIN
--        SET @DBSize    = dbo.GetPackageAllocatedQuota(@PackageID, 213)  --  MsSQL2008.MaxDatabaseSize 
--        SET @DBLogSize = dbo.GetPackageAllocatedQuota(@PackageID, 217) -- MsSQL2008.MaxLogSize
--        SET @DBCount   = dbo.GetPackageAllocatedQuota(@PackageID, 211) --MsSQL2008.Databases
--
--        IF (@DBCount = -1 OR @DBLogSize = -1 OR @DBSize = -1)
--        SET @Result = -1 --unlimited
--        ELSE
--        SET @Result = (@DBSize + @DBLogSize) * @DBCount
--    END

--    ELSE IF @ResourceGroupId = 23 -- MsSQL2012
--    BEGIN
--        SET @DBSize    = dbo.GetPackageAllocatedQuota(@PackageID, 218)  --  MsSQL2012.MaxDatabaseSize 
--        SET @DBLogSize = dbo.GetPackageAllocatedQuota(@PackageID, 221) -- MsSQL2012.MaxLogSize
--        SET @DBCount   = dbo.GetPackageAllocatedQuota(@PackageID, 225) --MsSQL2012.Databases
--
--        IF (@DBCount = -1 OR @DBLogSize = -1 OR @DBSize = -1)
--        SET @Result = -1 --unlimited
--        ELSE
--        SET @Result = (@DBSize + @DBLogSize) * @DBCount
--    END

--    ELSE IF @ResourceGroupId = 24 -- Hosted CRM2013
--    BEGIN
--        SET @Result = dbo.GetPackageAllocatedQuota(@PackageID, 464) -- HostedCRM2013.MaxDatabaseSize
--    END

    ELSE IF @ResourceGroupId = 30 -- VPS
    BEGIN
        SET @Result = dbo.GetPackageAllocatedQuota(@PackageID, 306) -- VPS.Hdd (Hard Drive size, GB)

        IF @Result > 0
        SET @Result = @Result * 1024 --convert to megabytes
    END

--    ELSE IF @ResourceGroupId = 31 -- BlackBerry
--    BEGIN
--        SET @Result = 0 --unknown
--    END

--    ELSE IF @ResourceGroupId = 32 -- OCS
--    BEGIN
--        SET @Result = 0 --unknown
--    END

--    ELSE IF @ResourceGroupId = 33 -- VPS2012
--    BEGIN
--        SET @Result = dbo.GetPackageAllocatedQuota(@PackageID, 559) * 1024 -- VPS2012.Hdd (Hard Drive size, GB) 
--
--        IF @Result > 0
--        SET @Result = @Result * 1024 --convert to megabytes
--    END

--    ELSE IF @ResourceGroupId = 34 -- VPS2016
--    BEGIN
--        SET @Result = dbo.GetPackageAllocatedQuota(@PackageID, 775) * 1024 -- VPS2016.Hdd (Hard Drive size, GB) 
--
--        IF @Result > 0
--        SET @Result = @Result * 1024 --convert to megabytes
--    END

--    ELSE IF @ResourceGroupId = 40 -- VPSForPC
--    BEGIN
--        SET @Result = dbo.GetPackageAllocatedQuota(@PackageID, 351) * 1024 -- VPSForPC.Hdd(Hard Drive size, GB) 
--
--        IF @Result > 0
--        SET @Result = @Result * 1024 --convert to megabytes
--    END

--    ELSE IF @ResourceGroupId = 41 -- Lync
--    BEGIN
--        SET @Result = 0 --unknown
--    END

--    ELSE IF @ResourceGroupId = 42 -- HeliconZoo
--    BEGIN
--        SET @Result = 0 --unknown
--    END

    ELSE IF @ResourceGroupId = 44 -- EnterpriseStorage
    BEGIN
        DECLARE @EnterpriseStorage     int = dbo.GetPackageAllocatedQuota(@PackageID, 430)  --  EnterpriseStorage.DiskStorageSpace
        DECLARE @EnterpriseStorage2016 int = dbo.GetPackageAllocatedQuota(@PackageID, 432)  --  EnterpriseStorage2016.DiskStorageSpace

        IF (@EnterpriseStorage = -1 OR @EnterpriseStorage2016 = -1)
        SET @Result = -1 --unlimited
        ELSE
        SET @Result = @EnterpriseStorage + @EnterpriseStorage2016
    END

    ELSE IF @ResourceGroupId = 45 -- RDS
    BEGIN
        SET @Result = 0 --unknown
    END

--    ELSE IF @ResourceGroupId = 46 -- MsSQL2014
--    BEGIN
--        SET @DBSize    = dbo.GetPackageAllocatedQuota(@PackageID, 472) -- MsSQL2014.MaxDatabaseSize 
--        SET @DBLogSize = dbo.GetPackageAllocatedQuota(@PackageID, 476) -- MsSQL2014.MaxLogSize
--        SET @DBCount   = dbo.GetPackageAllocatedQuota(@PackageID, 470) -- MsSQL2014.Databases
--
--        IF (@DBCount = -1 OR @DBLogSize = -1 OR @DBSize = -1)
--        SET @Result = -1 --unlimited
--        ELSE
--        SET @Result = (@DBSize + @DBLogSize) * @DBCount
--    END


    ELSE IF @ResourceGroupId = 47 -- Service Levels
    BEGIN
        SET @Result = 0 --unknown
    END

    ELSE IF @ResourceGroupId = 49 -- StorageSpaceServices
    BEGIN
        SET @Result = 0 --unknown
    END

    ELSE IF @ResourceGroupId = 50 -- MicrosoftOnlineServices
    BEGIN
        SET @Result = 0 --unknown
    END

--    ELSE IF @ResourceGroupId = 51 -- MsSQL2016
--    BEGIN
--        SET @DBSize    = dbo.GetPackageAllocatedQuota(@PackageID, 682) -- MsSQL2016.MaxDatabaseSize 
--        SET @DBLogSize = dbo.GetPackageAllocatedQuota(@PackageID, 686) -- MsSQL2016.MaxLogSize
--        SET @DBCount   = dbo.GetPackageAllocatedQuota(@PackageID, 680) -- MsSQL2016.Databases
--
--        IF (@DBCount = -1 OR @DBLogSize = -1 OR @DBSize = -1)
--        SET @Result = -1 --unlimited
--        ELSE
--        SET @Result = (@DBSize + @DBLogSize) * @DBCount
--    END

    ELSE IF @ResourceGroupId = 52 --Sharepoint Enterprise Server
    BEGIN
        SET @Result = dbo.GetPackageAllocatedQuota(@PackageID, 551) -- HostedSharePointEnterprise.MaxStorage
    END

--	ELSE IF @ResourceGroupId = 53 -- MySQL8
--	BEGIN
--		SET @UnixDBCount = dbo.GetPackageAllocatedQuota(@PackageID, 1022)  --  MySQL8Unix.Databases  
--		SET @UnixDBSize = dbo.GetPackageAllocatedQuota(@PackageID, 1028) -- MySQL8Unix.MaxDatabaseSize 
--		SET @DBCount = dbo.GetPackageAllocatedQuota(@PackageID, 1025)  --  MySQL8.Databases  
--		SET @DBSize = dbo.GetPackageAllocatedQuota(@PackageID, 1031) -- MySQL8.MaxDatabaseSize 
--
--		IF(
--			((@DBSize = -1 OR @DBCount = -1) AND @UnixDBSize = 0 AND @UnixDBCount = 0) OR 
--			((@UnixDBSize = -1 OR @UnixDBCount = -1) AND @DBSize = 0 AND @DBCount = 0) )
--		SET @Result = -1 --unlimited
--		ELSE
--		SET @Result = (@DBSize*@DBCount)+(@UnixDBSize*@UnixDBCount)
--	END

--    ELSE IF @ResourceGroupId = 54 -- MsSQL2017
--    BEGIN
--        SET @DBSize    = dbo.GetPackageAllocatedQuota(@PackageID, 782) -- MsSQL2017.MaxDatabaseSize 
--        SET @DBLogSize = dbo.GetPackageAllocatedQuota(@PackageID, 786) -- MsSQL2017.MaxLogSize
--        SET @DBCount   = dbo.GetPackageAllocatedQuota(@PackageID, 780) -- MsSQL2017.Databases
--
--        IF (@DBCount = -1 OR @DBLogSize = -1 OR @DBSize = -1)
--        SET @Result = -1 --unlimited
--        ELSE
--        SET @Result = (@DBSize + @DBLogSize) * @DBCount
--    END
--    ELSE IF @ResourceGroupId = 55 -- MsSQL2019
--    BEGIN
--        SET @DBSize    = dbo.GetPackageAllocatedQuota(@PackageID, 792) -- MsSQL2019.MaxDatabaseSize 
--        SET @DBLogSize = dbo.GetPackageAllocatedQuota(@PackageID, 796) -- MsSQL2019.MaxLogSize
--        SET @DBCount   = dbo.GetPackageAllocatedQuota(@PackageID, 790) -- MsSQL2019.Databases
--
--        IF (@DBCount = -1 OR @DBLogSize = -1 OR @DBSize = -1)
--        SET @Result = -1 --unlimited
--        ELSE
--        SET @Result = (@DBSize + @DBLogSize) * @DBCount
--    END
--    ELSE IF @ResourceGroupId = 56 -- MsSQL2022
--    BEGIN
--        SET @DBSize    = dbo.GetPackageAllocatedQuota(@PackageID, 1053) -- MsSQL2022.MaxDatabaseSize 
--        SET @DBLogSize = dbo.GetPackageAllocatedQuota(@PackageID, 1054) -- MsSQL2022.MaxLogSize
--        SET @DBCount   = dbo.GetPackageAllocatedQuota(@PackageID, 1051) -- MsSQL2022.Databases
--
--        IF (@DBCount = -1 OR @DBLogSize = -1 OR @DBSize = -1)
--        SET @Result = -1 --unlimited
--        ELSE
--        SET @Result = (@DBSize + @DBLogSize) * @DBCount
--    END
--    ELSE IF @ResourceGroupId = 57 -- MsSQL2025
--    BEGIN
--        SET @DBSize    = dbo.GetPackageAllocatedQuota(@PackageID, 1060) -- MsSQL2025.MaxDatabaseSize 
--        SET @DBLogSize = dbo.GetPackageAllocatedQuota(@PackageID, 1061) -- MsSQL2025.MaxLogSize
--        SET @DBCount   = dbo.GetPackageAllocatedQuota(@PackageID, 1058) -- MsSQL2025.Databases
--
--        IF (@DBCount = -1 OR @DBLogSize = -1 OR @DBSize = -1)
--        SET @Result = -1 --unlimited
--        ELSE
--        SET @Result = (@DBSize + @DBLogSize) * @DBCount
--    END

    ELSE IF @ResourceGroupId = 60 -- System
    BEGIN
        SET @Result = 0 --unknown
    END

    ELSE IF @ResourceGroupId = 80 -- EmailSecurity
    BEGIN
        SET @Result = 0 --unknown
    END

    ELSE IF @ResourceGroupId = 120 -- Wsus
    BEGIN
        SET @Result = 0 --unknown
    END

    ELSE IF @ResourceGroupId = 121 -- Account Management
    BEGIN
        SET @Result = 0 --unknown
    END

    ELSE IF @ResourceGroupId = 122 -- Documentation
    BEGIN
        SET @Result = 0 --unknown
    END

    ELSE IF @ResourceGroupId = 130 -- PBX
    BEGIN
        SET @Result = 0 --unknown
    END

    ELSE IF @ResourceGroupId = 140 -- MsSqlServer Windows
    BEGIN
        SET @DBSize    = dbo.GetPackageAllocatedQuota(@PackageID, 101402) -- MsSqlServer.MaxDatabaseSize 
        SET @DBLogSize = dbo.GetPackageAllocatedQuota(@PackageID, 101406) -- MsSqlServer.MaxLogSize
        SET @DBCount   = dbo.GetPackageAllocatedQuota(@PackageID, 101400) -- MsSqlServer.Databases

        IF (@DBCount = -1 OR @DBLogSize = -1 OR @DBSize = -1)
        SET @Result = -1 --unlimited
        ELSE
        SET @Result = (@DBSize + @DBLogSize) * @DBCount
    END
    ELSE IF @ResourceGroupId = 141 -- MsSqlServerLinux
    BEGIN
        SET @DBSize    = dbo.GetPackageAllocatedQuota(@PackageID, 101412) -- MsSqlServerLinux.MaxDatabaseSize 
        SET @DBLogSize = dbo.GetPackageAllocatedQuota(@PackageID, 101416) -- MsSqlServerLinux.MaxLogSize
        SET @DBCount   = dbo.GetPackageAllocatedQuota(@PackageID, 101410) -- MsSqlServerLinux.Databases

        IF (@DBCount = -1 OR @DBLogSize = -1 OR @DBSize = -1)
        SET @Result = -1 --unlimited
        ELSE
        SET @Result = (@DBSize + @DBLogSize) * @DBCount
    END

    ELSE IF @ResourceGroupId = 150 -- MySQL Windows
    BEGIN
        SET @DBCount = dbo.GetPackageAllocatedQuota(@PackageID, 101500) -- MySQL.Databases
        SET @DBSize  = dbo.GetPackageAllocatedQuota(@PackageID, 101502) -- MySQL.MaxDatabaseSize

        IF (@DBCount = -1 OR @DBSize = -1)
        SET @Result = -1 --unlimited
        ELSE
        SET @Result = @DBSize * @DBCount
    END
    ELSE IF @ResourceGroupId = 151 -- MySQL Linux
    BEGIN
        SET @DBCount = dbo.GetPackageAllocatedQuota(@PackageID, 101510) -- MySQLLinux.Databases
        SET @DBSize  = dbo.GetPackageAllocatedQuota(@PackageID, 101512) -- MySQLLinux.MaxDatabaseSize

        IF (@DBCount = -1 OR @DBSize = -1)
        SET @Result = -1 --unlimited
        ELSE
        SET @Result = @DBSize * @DBCount
    END

    IF @Result = -1
        RETURN -1

    SET @Result = ISNULL(@Result, 0)
    RETURN @Result -- in megabytes
END

GO");
        }

        /// <summary>
        /// Down does nothing. Rolling back leaves the consolidated groups, providers, item types
        /// and quotas in place. Up has already deleted the old rows for groups 11 and 53, and
        /// nothing here recreates them.
        /// </summary>
        public override void Down()
        {
        }
    }
}
