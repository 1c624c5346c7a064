/*
 * Seeds seven quota rows named MsSQL2019.* in group 55 with fixed QuotaIDs 790 to 796. Each row is
 * inserted only when no row of that name exists, so a rerun, or a database that already holds some
 * of these quotas, skips the names already present.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// Version._2216 gives this migration the lowest version of the four here, so it runs first.
    /// </summary>
    [Migration((long)Version._2216, "#1648 SQL 2019 - wrong condition")]
    public class Migration2216 : Migration
    {
        public override void Up()
        {
            // The existence check uses QuotaName, not QuotaID. Databases and Users carry
            // ItemTypeIDs 380 and 381 and QuotaTypeID 2, the two size quotas use 3, and Backup,
            // Restore and Truncate use 1. MaxLogSize is inserted last but its QuotaOrder of 4
            // places it between MaxDatabaseSize at 3 and Backup at 5.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'MsSQL2019.Databases')
	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) VALUES (790, 55, 1, N'MsSQL2019.Databases', N'Databases', 2, 0, 380, NULL)
IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'MsSQL2019.Users')
	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) VALUES (791, 55, 2, N'MsSQL2019.Users', N'Users', 2, 0, 381, NULL)
IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'MsSQL2019.MaxDatabaseSize')
	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) VALUES (792, 55, 3, N'MsSQL2019.MaxDatabaseSize', N'Max Database Size', 3, 0, NULL, NULL)
IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'MsSQL2019.Backup')
	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) VALUES (793, 55, 5, N'MsSQL2019.Backup', N'Database Backups', 1, 0, NULL, NULL)
IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'MsSQL2019.Restore')
	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) VALUES (794, 55, 6, N'MsSQL2019.Restore', N'Database Restores', 1, 0, NULL, NULL)
IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'MsSQL2019.Truncate')
	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) VALUES (795, 55, 7, N'MsSQL2019.Truncate', N'Database Truncate', 1, 0, NULL, NULL)
IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'MsSQL2019.MaxLogSize')
	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) VALUES (796, 55, 4, N'MsSQL2019.MaxLogSize', N'Max Log Size', 3, 0, NULL, NULL)
");
        }

        /// <summary>
        /// Down is empty, so rolling back leaves the quota rows in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
