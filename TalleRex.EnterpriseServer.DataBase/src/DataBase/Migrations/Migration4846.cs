/*
 * Adds two nonclustered covering indexes for agent settings reads and removes them on Down. Each
 * step first looks up sys.indexes by index name and table, so a repeated run skips work already
 * done.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4846, "#perf Agent settings read: covering indexes for WinAgentSettingsValues + StorageSpaceFolders scans")]
    public class Migration4846 : Migration
    {
        /// <summary>
        /// Included columns let a SettingId seek return KeyId and AllowUserControl without a
        /// base-table lookup. Value is not included, so reading it still needs one.
        /// </summary>
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM sys.indexes
               WHERE name = 'IX_WinAgentSettingsValues_SettingId'
                 AND object_id = OBJECT_ID('dbo.WinAgentSettingsValues'))
BEGIN
    CREATE NONCLUSTERED INDEX IX_WinAgentSettingsValues_SettingId
        ON dbo.WinAgentSettingsValues (SettingId)
        INCLUDE (KeyId, AllowUserControl);
END;

IF NOT EXISTS (SELECT 1 FROM sys.indexes
               WHERE name = 'IX_StorageSpaceFolders_ItemId_FolderType'
                 AND object_id = OBJECT_ID('dbo.StorageSpaceFolders'))
BEGIN
    CREATE NONCLUSTERED INDEX IX_StorageSpaceFolders_ItemId_FolderType
        ON dbo.StorageSpaceFolders (ItemId, FolderType)
        INCLUDE (Domain);
END;
");
        }

        public override void Down()
        {
            // Drops only the indexes that exist, so Down succeeds after a partial Up.
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.indexes
           WHERE name = 'IX_WinAgentSettingsValues_SettingId'
             AND object_id = OBJECT_ID('dbo.WinAgentSettingsValues'))
    DROP INDEX IX_WinAgentSettingsValues_SettingId ON dbo.WinAgentSettingsValues;

IF EXISTS (SELECT 1 FROM sys.indexes
           WHERE name = 'IX_StorageSpaceFolders_ItemId_FolderType'
             AND object_id = OBJECT_ID('dbo.StorageSpaceFolders'))
    DROP INDEX IX_StorageSpaceFolders_ItemId_FolderType ON dbo.StorageSpaceFolders;
");
        }
    }
}
