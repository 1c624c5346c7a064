/*
 * Moves every MS SQL Server record from resource groups 51 and 54 onto groups 140 and 141 inside
 * one SQL batch that FluentMigrator runs when Up is applied. The batch works in three phases:
 * create the new group, item type and quota rows from the old ones, then copy or redirect each
 * table that refers to them, then delete the old rows so that child rows go before their parents.
 * The only shared state is the database. Each copy is guarded by IF NOT EXISTS or NOT EXISTS, so
 * running the batch again adds no duplicate new rows.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// Re-keys the MS SQL Server resource groups from GroupID 51/54 to the new GroupIDs
	/// 140/141.  After this migration runs, SqlDatabase and SqlUserDatabase reference
	/// ResourceGroups 140 (MsSqlServer) and 141 (MsSqlServerLinux) instead of the
	/// old 51/54.
	/// </summary>
	[Migration(4751, "MS SQL Server licence-server group re-keying: create ResourceGroups 140 (MsSqlServer) and 141 (MsSqlServerLinux) to replace GroupIDs 51 and 54; assign new ServiceItemTypeIDs 392-395 and QuotaIDs 101400-101407 / 101410-101417; migrate all customer data and remove old groups")]
	public class Migration4751 : Migration
	{
		/// <summary>
		/// Plan and package quota values must be copied in steps 4b and 4c before step 12 deletes
		/// the old ones, or the values are lost. For example, a PackageQuotas row (package P, quota
		/// 683, value 5) first gains a twin (P, 101403, 5), and then the original row is deleted.
		/// In the same way, a ServiceItems row with ItemTypeID 378 ends on 394, and a Servers row
		/// with PrimaryGroupID 54 ends on 141. Moving any delete above its matching copy or update
		/// would drop data or break a foreign key.
		/// </summary>
		public override void Up()
		{
			// Each INSERT ... SELECT copies from an old row and inserts nothing when that row is
			// absent. For example, if group 51 is missing, group 140 is not created in step 1.
			// This is why types 394 and 395 have two fallbacks after their first copy. The CASE
			// expressions that map IDs have no ELSE, but each one sits behind a WHERE ... IN
			// filter, so it never yields NULL for a selected row. The ItemTypeID CASE in step 3
			// does use ELSE, so a NULL ItemTypeID, as on the ShowServiceName quotas, stays NULL.
			// REPLACE leaves a name unchanged when it already lacks the legacy prefix. For
			// example, MsSQL2016.X becomes MsSqlServer.X, while MsSqlServer.X stays as it is.
			Execute.Sql(@"
-- -------------------------------------------------------------------------
-- 1. Create new ResourceGroups 140 (MsSqlServer) and 141 (MsSqlServerLinux),
--    copying GroupOrder / GroupController / ShowGroup from old groups 51 and 54.
-- -------------------------------------------------------------------------
IF NOT EXISTS (SELECT 1 FROM [dbo].[ResourceGroups] WHERE [GroupID] = 140)
    INSERT INTO [dbo].[ResourceGroups] ([GroupID], [GroupName], [GroupOrder], [GroupController], [ShowGroup])
    SELECT 140, N'MsSqlServer', [GroupOrder], [GroupController], [ShowGroup]
    FROM   [dbo].[ResourceGroups]
    WHERE  [GroupID] = 51;

IF NOT EXISTS (SELECT 1 FROM [dbo].[ResourceGroups] WHERE [GroupID] = 141)
    INSERT INTO [dbo].[ResourceGroups] ([GroupID], [GroupName], [GroupOrder], [GroupController], [ShowGroup])
    SELECT 141, N'MsSqlServerLinux', [GroupOrder], [GroupController], [ShowGroup]
    FROM   [dbo].[ResourceGroups]
    WHERE  [GroupID] = 54;

-- -------------------------------------------------------------------------
-- 2. Create new ServiceItemTypes for GroupID 140 (392 = Database, 393 = User)
--    and GroupID 141 (394 = Database, 395 = User).  DisplayNames are normalised
--    from legacy MsSQL2016/MsSQL2017 prefixes if Migration4749 has not yet run.
-- -------------------------------------------------------------------------
IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] = 392)
    INSERT INTO [dbo].[ServiceItemTypes]
        ([ItemTypeID],[GroupID],[DisplayName],[TypeName],[TypeOrder],
         [CalculateDiskSpace],[CalculateBandwidth],[Suspendable],[Disposable],
         [Searchable],[Importable],[Backupable])
    SELECT 392, 140,
        REPLACE([DisplayName], N'MsSQL2016', N'MsSqlServer'),
        [TypeName],[TypeOrder],[CalculateDiskSpace],[CalculateBandwidth],
        [Suspendable],[Disposable],[Searchable],[Importable],[Backupable]
    FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] = 49;

IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] = 393)
    INSERT INTO [dbo].[ServiceItemTypes]
        ([ItemTypeID],[GroupID],[DisplayName],[TypeName],[TypeOrder],
         [CalculateDiskSpace],[CalculateBandwidth],[Suspendable],[Disposable],
         [Searchable],[Importable],[Backupable])
    SELECT 393, 140,
        REPLACE([DisplayName], N'MsSQL2016', N'MsSqlServer'),
        [TypeName],[TypeOrder],[CalculateDiskSpace],[CalculateBandwidth],
        [Suspendable],[Disposable],[Searchable],[Importable],[Backupable]
    FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] = 50;

IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] = 394)
    INSERT INTO [dbo].[ServiceItemTypes]
        ([ItemTypeID],[GroupID],[DisplayName],[TypeName],[TypeOrder],
         [CalculateDiskSpace],[CalculateBandwidth],[Suspendable],[Disposable],
         [Searchable],[Importable],[Backupable])
    SELECT 394, 141,
        REPLACE([DisplayName], N'MsSQL2017', N'MsSqlServerLinux'),
        [TypeName],[TypeOrder],[CalculateDiskSpace],[CalculateBandwidth],
        [Suspendable],[Disposable],[Searchable],[Importable],[Backupable]
    FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] = 51;
-- Fallback: Migration2043 deleted ItemTypeID 51; copy from 376 which Migration2043 consolidated onto.
IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] = 394)
    INSERT INTO [dbo].[ServiceItemTypes]
        ([ItemTypeID],[GroupID],[DisplayName],[TypeName],[TypeOrder],
         [CalculateDiskSpace],[CalculateBandwidth],[Suspendable],[Disposable],
         [Searchable],[Importable],[Backupable])
    SELECT 394, 141,
        REPLACE([DisplayName], N'MsSQL2017', N'MsSqlServerLinux'),
        [TypeName],[TypeOrder],[CalculateDiskSpace],[CalculateBandwidth],
        [Suspendable],[Disposable],[Searchable],[Importable],[Backupable]
    FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] = 376;
-- Last-resort hardcoded insert if neither source row exists on this database.
IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] = 394)
    INSERT INTO [dbo].[ServiceItemTypes]([ItemTypeID],[GroupID],[DisplayName],[TypeName],[TypeOrder],[CalculateDiskSpace],[CalculateBandwidth],[Suspendable],[Disposable],[Searchable],[Importable],[Backupable])
    VALUES (394, 141, N'MsSqlServerLinuxDatabase', N'TalleRex.Providers.Database.SqlDatabase, TalleRex.Providers.Base', 1, 1, 0, 0, 1, 1, 1, 1);

IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] = 395)
    INSERT INTO [dbo].[ServiceItemTypes]
        ([ItemTypeID],[GroupID],[DisplayName],[TypeName],[TypeOrder],
         [CalculateDiskSpace],[CalculateBandwidth],[Suspendable],[Disposable],
         [Searchable],[Importable],[Backupable])
    SELECT 395, 141,
        REPLACE([DisplayName], N'MsSQL2017', N'MsSqlServerLinux'),
        [TypeName],[TypeOrder],[CalculateDiskSpace],[CalculateBandwidth],
        [Suspendable],[Disposable],[Searchable],[Importable],[Backupable]
    FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] = 52;
-- Fallback: Migration2043 deleted ItemTypeID 52; copy from 377 which Migration2043 consolidated onto.
IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] = 395)
    INSERT INTO [dbo].[ServiceItemTypes]
        ([ItemTypeID],[GroupID],[DisplayName],[TypeName],[TypeOrder],
         [CalculateDiskSpace],[CalculateBandwidth],[Suspendable],[Disposable],
         [Searchable],[Importable],[Backupable])
    SELECT 395, 141,
        REPLACE([DisplayName], N'MsSQL2017', N'MsSqlServerLinux'),
        [TypeName],[TypeOrder],[CalculateDiskSpace],[CalculateBandwidth],
        [Suspendable],[Disposable],[Searchable],[Importable],[Backupable]
    FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] = 377;
-- Last-resort hardcoded insert if neither source row exists on this database.
IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] = 395)
    INSERT INTO [dbo].[ServiceItemTypes]([ItemTypeID],[GroupID],[DisplayName],[TypeName],[TypeOrder],[CalculateDiskSpace],[CalculateBandwidth],[Suspendable],[Disposable],[Searchable],[Importable],[Backupable])
    VALUES (395, 141, N'MsSqlServerLinuxUser', N'TalleRex.Providers.Database.SqlUser, TalleRex.Providers.Base', 1, 0, 0, 0, 1, 1, 1, 1);

-- -------------------------------------------------------------------------
-- 3. Create new Quotas for GroupID 140 (101400-101407) and 141 (101410-101417).
--    QuotaID mapping:  680->101400 ... 687->101407;  780->101410 ... 787->101417.
--    ItemTypeID mapping: 49->392, 50->393, 51/376/378->394, 52/377/379->395.
--    QuotaName normalised from MsSQL2016.*/MsSQL2017.* if 4749 has not run.
-- -------------------------------------------------------------------------
INSERT INTO [dbo].[Quotas]
    ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ItemTypeID],[HideQuota])
SELECT
    CASE [QuotaID]
        WHEN 680 THEN 101400  WHEN 681 THEN 101401  WHEN 682 THEN 101402  WHEN 683 THEN 101403
        WHEN 684 THEN 101404  WHEN 685 THEN 101405  WHEN 686 THEN 101406  WHEN 687 THEN 101407
    END,
    140, [QuotaOrder],
    REPLACE([QuotaName], N'MsSQL2016.', N'MsSqlServer.'),
    [QuotaDescription], [QuotaTypeID],
    CASE [ItemTypeID] WHEN 49 THEN 392 WHEN 50 THEN 393 ELSE [ItemTypeID] END,
    [HideQuota]
FROM [dbo].[Quotas] AS Q
WHERE [GroupID] = 51
  AND [QuotaID] IN (680, 681, 682, 683, 684, 685, 686, 687)
  AND NOT EXISTS (
      SELECT 1 FROM [dbo].[Quotas] ex
      WHERE ex.[QuotaID] = CASE Q.[QuotaID]
          WHEN 680 THEN 101400  WHEN 681 THEN 101401  WHEN 682 THEN 101402  WHEN 683 THEN 101403
          WHEN 684 THEN 101404  WHEN 685 THEN 101405  WHEN 686 THEN 101406  WHEN 687 THEN 101407
      END
  );

INSERT INTO [dbo].[Quotas]
    ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ItemTypeID],[HideQuota])
SELECT
    CASE [QuotaID]
        WHEN 780 THEN 101410  WHEN 781 THEN 101411  WHEN 782 THEN 101412  WHEN 783 THEN 101413
        WHEN 784 THEN 101414  WHEN 785 THEN 101415  WHEN 786 THEN 101416  WHEN 787 THEN 101417
    END,
    141, [QuotaOrder],
    REPLACE([QuotaName], N'MsSQL2017.', N'MsSqlServerLinux.'),
    [QuotaDescription], [QuotaTypeID],
    CASE [ItemTypeID]
        WHEN 51 THEN 394 WHEN 376 THEN 394 WHEN 378 THEN 394
        WHEN 52 THEN 395 WHEN 377 THEN 395 WHEN 379 THEN 395
        ELSE [ItemTypeID] END,
    [HideQuota]
FROM [dbo].[Quotas] AS Q
WHERE [GroupID] = 54
  AND [QuotaID] IN (780, 781, 782, 783, 784, 785, 786, 787)
  AND NOT EXISTS (
      SELECT 1 FROM [dbo].[Quotas] ex
      WHERE ex.[QuotaID] = CASE Q.[QuotaID]
          WHEN 780 THEN 101410  WHEN 781 THEN 101411  WHEN 782 THEN 101412  WHEN 783 THEN 101413
          WHEN 784 THEN 101414  WHEN 785 THEN 101415  WHEN 786 THEN 101416  WHEN 787 THEN 101417
      END
  );

-- Ensure ShowServiceName quotas exist even if source rows 687/787 (added by
-- Migration4749) were absent on this database.
IF NOT EXISTS (SELECT 1 FROM [dbo].[Quotas] WHERE [QuotaID] = 101407)
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ItemTypeID],[HideQuota])
    VALUES (101407, 140, 8, N'MsSqlServer.ShowServiceName', N'Show Service Name in Menu', 1, NULL, 0);

IF NOT EXISTS (SELECT 1 FROM [dbo].[Quotas] WHERE [QuotaID] = 101417)
    INSERT INTO [dbo].[Quotas] ([QuotaID],[GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID],[ItemTypeID],[HideQuota])
    VALUES (101417, 141, 8, N'MsSqlServerLinux.ShowServiceName', N'Show Service Name in Menu', 1, NULL, 0);

-- -------------------------------------------------------------------------
-- 4. Redirect Providers from old GroupIDs 51/54 to new GroupIDs 140/141.
--    Services are linked through ProviderID, so no Services update is needed.
-- -------------------------------------------------------------------------
UPDATE [dbo].[Providers] SET [GroupID] = 140 WHERE [GroupID] = 51;
UPDATE [dbo].[Providers] SET [GroupID] = 141 WHERE [GroupID] = 54;

-- -------------------------------------------------------------------------
-- 4b. Copy HostingPlanQuotas from old quota IDs to new quota IDs.
-- -------------------------------------------------------------------------
INSERT INTO [dbo].[HostingPlanQuotas] ([PlanID], [QuotaID], [QuotaValue])
SELECT HPQ.[PlanID], mapping.[NewID], HPQ.[QuotaValue]
FROM   [dbo].[HostingPlanQuotas] HPQ
INNER JOIN (VALUES
    (680, 101400),(681, 101401),(682, 101402),(683, 101403),
    (684, 101404),(685, 101405),(686, 101406),(687, 101407),
    (780, 101410),(781, 101411),(782, 101412),(783, 101413),
    (784, 101414),(785, 101415),(786, 101416),(787, 101417)
) AS mapping([OldID],[NewID]) ON HPQ.[QuotaID] = mapping.[OldID]
WHERE NOT EXISTS (
    SELECT 1 FROM [dbo].[HostingPlanQuotas] ex
    WHERE ex.[PlanID]  = HPQ.[PlanID]
      AND ex.[QuotaID] = mapping.[NewID]
);

-- -------------------------------------------------------------------------
-- 4c. Copy PackageQuotas from old quota IDs to new quota IDs.
-- -------------------------------------------------------------------------
INSERT INTO [dbo].[PackageQuotas] ([PackageID], [QuotaID], [QuotaValue])
SELECT PQ.[PackageID], mapping.[NewID], PQ.[QuotaValue]
FROM   [dbo].[PackageQuotas] PQ
INNER JOIN (VALUES
    (680, 101400),(681, 101401),(682, 101402),(683, 101403),
    (684, 101404),(685, 101405),(686, 101406),(687, 101407),
    (780, 101410),(781, 101411),(782, 101412),(783, 101413),
    (784, 101414),(785, 101415),(786, 101416),(787, 101417)
) AS mapping([OldID],[NewID]) ON PQ.[QuotaID] = mapping.[OldID]
WHERE NOT EXISTS (
    SELECT 1 FROM [dbo].[PackageQuotas] ex
    WHERE ex.[PackageID] = PQ.[PackageID]
      AND ex.[QuotaID]   = mapping.[NewID]
);

-- -------------------------------------------------------------------------
-- 5. Copy PackageResources to new GroupIDs 140/141.
-- -------------------------------------------------------------------------
INSERT INTO [dbo].[PackageResources] ([PackageID],[GroupID],[CalculateDiskSpace],[CalculateBandwidth])
SELECT PR.[PackageID],
    CASE PR.[GroupID] WHEN 51 THEN 140 WHEN 54 THEN 141 END,
    PR.[CalculateDiskSpace], PR.[CalculateBandwidth]
FROM [dbo].[PackageResources] PR
WHERE PR.[GroupID] IN (51, 54)
  AND NOT EXISTS (
      SELECT 1 FROM [dbo].[PackageResources] ex
      WHERE ex.[PackageID] = PR.[PackageID]
        AND ex.[GroupID]   = CASE PR.[GroupID] WHEN 51 THEN 140 WHEN 54 THEN 141 END
  );

-- -------------------------------------------------------------------------
-- 6. Copy HostingPlanResources to new GroupIDs 140/141.
-- -------------------------------------------------------------------------
INSERT INTO [dbo].[HostingPlanResources] ([PlanID],[GroupID],[CalculateDiskSpace],[CalculateBandwidth])
SELECT HPR.[PlanID],
    CASE HPR.[GroupID] WHEN 51 THEN 140 WHEN 54 THEN 141 END,
    HPR.[CalculateDiskSpace], HPR.[CalculateBandwidth]
FROM [dbo].[HostingPlanResources] HPR
WHERE HPR.[GroupID] IN (51, 54)
  AND NOT EXISTS (
      SELECT 1 FROM [dbo].[HostingPlanResources] ex
      WHERE ex.[PlanID]  = HPR.[PlanID]
        AND ex.[GroupID] = CASE HPR.[GroupID] WHEN 51 THEN 140 WHEN 54 THEN 141 END
  );

-- -------------------------------------------------------------------------
-- 7. Copy VirtualGroups to new GroupIDs 140/141.
--    VirtualGroupID is IDENTITY so it is excluded from the INSERT column list.
-- -------------------------------------------------------------------------
INSERT INTO [dbo].[VirtualGroups] ([ServerID],[GroupID],[DistributionType],[BindDistributionToPrimary])
SELECT VG.[ServerID],
    CASE VG.[GroupID] WHEN 51 THEN 140 WHEN 54 THEN 141 END,
    VG.[DistributionType], VG.[BindDistributionToPrimary]
FROM [dbo].[VirtualGroups] VG
WHERE VG.[GroupID] IN (51, 54)
  AND NOT EXISTS (
      SELECT 1 FROM [dbo].[VirtualGroups] ex
      WHERE ex.[ServerID] = VG.[ServerID]
        AND ex.[GroupID]  = CASE VG.[GroupID] WHEN 51 THEN 140 WHEN 54 THEN 141 END
  );

-- -------------------------------------------------------------------------
-- 8. Copy PackagesDiskspace to new GroupIDs 140/141.
-- -------------------------------------------------------------------------
INSERT INTO [dbo].[PackagesDiskspace] ([PackageID],[GroupID],[DiskSpace])
SELECT PD.[PackageID],
    CASE PD.[GroupID] WHEN 51 THEN 140 WHEN 54 THEN 141 END,
    PD.[DiskSpace]
FROM [dbo].[PackagesDiskspace] PD
WHERE PD.[GroupID] IN (51, 54)
  AND NOT EXISTS (
      SELECT 1 FROM [dbo].[PackagesDiskspace] ex
      WHERE ex.[PackageID] = PD.[PackageID]
        AND ex.[GroupID]   = CASE PD.[GroupID] WHEN 51 THEN 140 WHEN 54 THEN 141 END
  );

-- -------------------------------------------------------------------------
-- 8b. Update PackagesBandwidth GroupIDs in-place.
--     PackagesBandwidth has a non-cascading FK to ResourceGroups; it must be
--     updated before ResourceGroups 51/54 are deleted in step 18.
--     No PK conflict is possible: GroupIDs 140/141 did not exist before step 1
--     so (PackageID, 140/141, LogDate) cannot already be in the table.
-- -------------------------------------------------------------------------
UPDATE [dbo].[PackagesBandwidth] SET [GroupID] = 140 WHERE [GroupID] = 51;
UPDATE [dbo].[PackagesBandwidth] SET [GroupID] = 141 WHERE [GroupID] = 54;

-- -------------------------------------------------------------------------
-- 8c. Update Servers.PrimaryGroupID to the new GroupIDs.
--     Servers has a non-cascading FK (FK_Servers_ResourceGroups) on
--     PrimaryGroupID; without this step 18 would fail for every server
--     whose primary service group is Windows or Linux SQL.
-- -------------------------------------------------------------------------
UPDATE [dbo].[Servers] SET [PrimaryGroupID] = 140 WHERE [PrimaryGroupID] = 51;
UPDATE [dbo].[Servers] SET [PrimaryGroupID] = 141 WHERE [PrimaryGroupID] = 54;

-- Move ResourceGroupDnsRecords templates to the new GroupIDs in place.
UPDATE [dbo].[ResourceGroupDnsRecords] SET [GroupID] = 140 WHERE [GroupID] = 51;
UPDATE [dbo].[ResourceGroupDnsRecords] SET [GroupID] = 141 WHERE [GroupID] = 54;

-- -------------------------------------------------------------------------
-- 9. Remap ServiceItems from old ItemTypeIDs to new (392/393/394/395).
--    Linux IDs 51/52 are the originals; 376/377 are what Migration2043 consolidated
--    onto (deleting 51/52); 378/379 are the SqlDatabaseUnix variants (update_db_2.0.sql).
-- -------------------------------------------------------------------------
UPDATE [dbo].[ServiceItems] SET [ItemTypeID] = 392 WHERE [ItemTypeID] = 49;
UPDATE [dbo].[ServiceItems] SET [ItemTypeID] = 393 WHERE [ItemTypeID] = 50;
UPDATE [dbo].[ServiceItems] SET [ItemTypeID] = 394 WHERE [ItemTypeID] IN (51, 376, 378);
UPDATE [dbo].[ServiceItems] SET [ItemTypeID] = 395 WHERE [ItemTypeID] IN (52, 377, 379);

-- -------------------------------------------------------------------------
-- 10. Rename PeerRoleModules page keys if Migration4749 has not yet done so
--     (handles licence-server databases on an older schema version).
-- -------------------------------------------------------------------------
UPDATE [dbo].[PeerRoleModules] SET [Page] = N'SpaceMsSqlServer'      WHERE [Page] = N'SpaceMsSql2016';
UPDATE [dbo].[PeerRoleModules] SET [Page] = N'SpaceMsSqlServerLinux' WHERE [Page] = N'SpaceMsSql2017';

-- -------------------------------------------------------------------------
-- 11. Update the SCHEDULE_TASK_BACKUP_DATABASE parameter to version-free names
--     (no-op if Migration4749 step 19 already applied this value).
-- -------------------------------------------------------------------------
UPDATE [dbo].[ScheduleTaskParameters]
SET    [DefaultValue] = N'MsSqlServer=SQL Server;MsSqlServerLinux=SQL Server (Linux);MySQL4=MySQL 4.0;MySQL4Unix=MySQL 4.0;MySQL5=MySQL 5.0;MySQL5Unix=MySQL 5.0;MySQL8=MySQL 8.0;MySQL8Unix=MySQL 8.0'
WHERE  [TaskID]      = N'SCHEDULE_TASK_BACKUP_DATABASE'
  AND  [ParameterID] = N'DATABASE_GROUP';

-- -------------------------------------------------------------------------
-- 12. Delete HostingPlanQuotas and PackageQuotas for the retiring quota IDs.
--     FK_HostingPlanQuotas_Quotas and FK_PackageQuotas_Quotas have no cascade,
--     so these must be removed before the Quotas rows are deleted in step 14.
-- -------------------------------------------------------------------------
DELETE FROM [dbo].[HostingPlanQuotas]
WHERE [QuotaID] IN (680,681,682,683,684,685,686,687, 780,781,782,783,784,785,786,787);

DELETE FROM [dbo].[PackageQuotas]
WHERE [QuotaID] IN (680,681,682,683,684,685,686,687, 780,781,782,783,784,785,786,787);

-- -------------------------------------------------------------------------
-- 13. Null out ItemTypeID on all old-group quota rows before deleting
--     ServiceItemTypes.  FK_Quotas_ServiceItemTypes has no cascade, so every
--     Quotas row referencing a to-be-deleted ItemTypeID must be cleared first.
--     Filtering by GroupID covers any non-standard extra quota rows.
-- -------------------------------------------------------------------------
UPDATE [dbo].[Quotas] SET [ItemTypeID] = NULL WHERE [GroupID] IN (51, 54);

-- -------------------------------------------------------------------------
-- 14. Delete old Quotas for GroupIDs 51 and 54.
-- -------------------------------------------------------------------------
DELETE FROM [dbo].[Quotas] WHERE [GroupID] IN (51, 54);

-- -------------------------------------------------------------------------
-- 15. Delete old ServiceItemTypes for GroupIDs 51 and 54.
--     49/50 belong to GroupID 51; 51/52 are the original GroupID 54 types;
--     376/377/378/379 are also GroupID 54 (from update_db.sql / update_db_2.0.sql).
--     All ServiceItems were remapped to 392-395 in step 9.
--     All Quotas.ItemTypeID references were cleared in step 13.
--     FK_ServiceItemTypes_ResourceGroups is NO CASCADE, so all rows referencing
--     GroupIDs 51/54 must be deleted here before ResourceGroups 51/54 in step 18.
-- -------------------------------------------------------------------------
DELETE FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] IN (49, 50, 51, 52, 376, 377, 378, 379);

-- -------------------------------------------------------------------------
-- 16. Delete old PackageResources and HostingPlanResources for GroupIDs 51/54.
-- -------------------------------------------------------------------------
DELETE FROM [dbo].[PackageResources]     WHERE [GroupID] IN (51, 54);
DELETE FROM [dbo].[HostingPlanResources] WHERE [GroupID] IN (51, 54);

-- -------------------------------------------------------------------------
-- 17. Delete old VirtualGroups and PackagesDiskspace for GroupIDs 51/54.
-- -------------------------------------------------------------------------
DELETE FROM [dbo].[VirtualGroups]     WHERE [GroupID] IN (51, 54);
DELETE FROM [dbo].[PackagesDiskspace] WHERE [GroupID] IN (51, 54);

-- -------------------------------------------------------------------------
-- 18. Delete old ResourceGroups 51 and 54.  All non-cascading FK references
--     have been cleared or redirected above.  Quotas and ResourceGroupDnsRecords
--     have ON DELETE CASCADE; ResourceGroupDnsRecords were moved to 140/141 above.
-- -------------------------------------------------------------------------
DELETE FROM [dbo].[ResourceGroups] WHERE [GroupID] IN (51, 54);
");
		}

		/// <summary>
		/// Makes no changes, so rolling back past this version leaves groups 140/141 in place and
		/// does not recreate the groups, quotas or item types that Up deleted.
		/// </summary>
		public override void Down()
		{
		}
	}
}
