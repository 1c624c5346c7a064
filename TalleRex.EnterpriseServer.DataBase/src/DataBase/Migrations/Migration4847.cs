/*
 * Adds one nonclustered index on ExchangeOrganizationSettings keyed by ItemID then SettingsName,
 * and drops it on Down. Both directions check sys.indexes by name and table first.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4847, "#perf Add missing index on ExchangeOrganizationSettings (ItemID, SettingsName) - table was an unindexed heap")]
    public class Migration4847 : Migration
    {
        /// <summary>
        /// With ItemID as the leading key, lookups by ItemID alone or by ItemID plus SettingsName
        /// can seek, but SettingsName alone cannot.
        /// </summary>
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM sys.indexes
               WHERE name = 'IX_ExchangeOrganizationSettings_ItemID_SettingsName'
                 AND object_id = OBJECT_ID('dbo.ExchangeOrganizationSettings'))
BEGIN
    CREATE NONCLUSTERED INDEX IX_ExchangeOrganizationSettings_ItemID_SettingsName
        ON dbo.ExchangeOrganizationSettings (ItemID, SettingsName);
END;
");
        }

        public override void Down()
        {
            Execute.Sql(@"
IF EXISTS (SELECT 1 FROM sys.indexes
           WHERE name = 'IX_ExchangeOrganizationSettings_ItemID_SettingsName'
             AND object_id = OBJECT_ID('dbo.ExchangeOrganizationSettings'))
    DROP INDEX IX_ExchangeOrganizationSettings_ItemID_SettingsName ON dbo.ExchangeOrganizationSettings;
");
        }
    }
}
