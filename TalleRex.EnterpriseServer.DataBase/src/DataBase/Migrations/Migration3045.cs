/*
 * Rebuilds the Azure backup protected-item schema from scratch. It drops the per-type detail
 * tables and their parent if they are present, then recreates the parent
 * AzureBackupsProtectedItems and four detail tables, each of which hangs off one parent row. Every
 * detail table uses ProtectedItemId as both its primary key and its foreign key, so a parent has
 * at most one row in each. ON DELETE CASCADE removes those rows together with the parent. Rows
 * held in the old tables are lost, because nothing is copied before the drops.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 3045 fixes this step's place in FluentMigrator's ascending run order. The runner
    /// records applied versions, so Up runs once per database.
    /// </summary>
    [Migration(3045, "#1903: Azure Backups - fixes3")]
    public class Migration3045 : Migration
    {
        public override void Up()
        {
            // The detail tables are dropped before AzureBackupsProtectedItems because their
            // foreign keys reference it, and SQL Server will not drop a referenced table. The IF
            // EXISTS guards let the script run whether or not the tables already exist.
            // AzureBackupsProtectedItemRecoveryPoints is dropped but not recreated; VM recovery
            // points are held in the nvarchar(max) RecoveryPoints column. The ItemId key to
            // ServiceItems has no cascade, so a ServiceItems row cannot be deleted while protected
            // items still point at it.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureBackupsProtectedItemRecoveryPoints')
BEGIN
	DROP TABLE AzureBackupsProtectedItemRecoveryPoints;
END
GO
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureBackupsProtectedItemDpms')
BEGIN
	DROP TABLE AzureBackupsProtectedItemDpms;
END
GO
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureBackupsProtectedItemVms')
BEGIN
	DROP TABLE AzureBackupsProtectedItemVms;
END
GO
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureBackupsProtectedItemBackupAgents')
BEGIN
	DROP TABLE AzureBackupsProtectedItemBackupAgents;
END
GO
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureBackupsProtectedItemReplicationItems')
BEGIN
	DROP TABLE AzureBackupsProtectedItemReplicationItems;
END
GO
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'AzureBackupsProtectedItems')
BEGIN
	DROP TABLE AzureBackupsProtectedItems;
END
GO

CREATE TABLE [dbo].[AzureBackupsProtectedItems](
        [Id] [int] PRIMARY KEY IDENTITY(1,1) NOT NULL,
        [ItemId] int NOT NULL,
        [AzureId] nvarchar(1024) NOT NULL,
        [AzureVaultId] nvarchar(1024) NOT NULL,
        [Name] nvarchar(1024) NOT NULL,
        [Type] [int] NOT NULL,        
        [CreatedAt] datetime NOT NULL,        
        [Result] int NOT NULL,
        [Category] int NOT NULL,
        [StatusCode] int NOT NULL,
        [RestorePointsCount] int NOT NULL,
        [DiskRestorePointsCount] int NOT NULL,
        [MaxLastSeenDaysCount] int NOT NULL,
        [MinCopiesCount] int NOT NULL,
        [MinRestorePointsCount] int NOT NULL,
        [MinDiskRestorePointsCount] int NOT NULL,
        FOREIGN KEY (ItemId) REFERENCES ServiceItems(ItemId)
	)
GO

CREATE TABLE [dbo].[AzureBackupsProtectedItemDpms](
    [ProtectedItemId] int PRIMARY KEY NOT NULL,
	[CloudRecoveryPointLatest] datetime NULL,
	[CloudRecoveryPointOldest] datetime NULL,
	[CloudRecoveryPointTotal] int NULL,
	[DiskRecoveryPointLatest] datetime NULL,
	[DiskRecoveryPointOldest] datetime NULL,
	[DiskRecoveryPointTotal] int NULL,
	[DiskStorageUsedInBytes] bigint NULL,
	[TotalDiskStorageSizeInBytes] bigint NULL,
    FOREIGN KEY (ProtectedItemId) REFERENCES AzureBackupsProtectedItems(Id) ON DELETE CASCADE
)
GO

CREATE TABLE [dbo].[AzureBackupsProtectedItemVms](
    [ProtectedItemId] int PRIMARY KEY NOT NULL,
	[LastBackupStatus] int NULL,
	[LastBackupTime] datetime NULL,
	[RecoveryPoints] nvarchar(max),
    FOREIGN KEY (ProtectedItemId) REFERENCES AzureBackupsProtectedItems(Id) ON DELETE CASCADE
)
GO

CREATE TABLE [dbo].[AzureBackupsProtectedItemBackupAgents](
    [ProtectedItemId] int PRIMARY KEY NOT NULL,
	[LastBackupStatus] int NULL,
	[LastBackupTime] datetime NULL,
	[RecoveryPointLatest] datetime NULL,
	[RecoveryPointOldest] datetime NULL,
	[RecoveryPointTotal] int NULL,
    FOREIGN KEY (ProtectedItemId) REFERENCES AzureBackupsProtectedItems(Id) ON DELETE CASCADE
)
GO

CREATE TABLE [dbo].[AzureBackupsProtectedItemReplicationItems](
    [ProtectedItemId] int PRIMARY KEY NOT NULL,
    [LastHeartbeat] datetime NULL,
	[ReplicationHealth] int NULL,
	[RpoInSeconds] int NULL,
	[LastRpoCalculatedTime] datetime NULL,
	[ErrorMessage] nvarchar(1024) NULL,
	[PossibleCauses] nvarchar(1024) NULL,
	[RecommendedAction] nvarchar(1024) NULL,
    FOREIGN KEY (ProtectedItemId) REFERENCES AzureBackupsProtectedItems(Id) ON DELETE CASCADE
)
GO
");
        }

        public override void Down()
        {
        }
    }
}
