/*
 * Adds seven quota definitions for the MsSQL2019 group, each inserted only when no Quotas row with
 * that name exists, so running the script again changes nothing. The rows carry fixed IDs 790 to
 * 796 and all use GroupID 55.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(2216, "#1648 SQL 2019 - wrong condition")]
public class Migration2216 : Migration
{
	public override void Up()
	{
		// QuotaTypeID decides how CheckExceedingQuota and GetPackageExceedingQuotas from migration
		// 2215 treat each quota. Backup, Restore and Truncate are type 1, for which the exceeding
		// check returns 0. Databases and Users are type 2, tied to item types 380 and 381. The two
		// size quotas are type 3, which GetPackageExceedingQuotas skips. QuotaOrder places
		// MaxLogSize (4) between MaxDatabaseSize (3) and Backup (5).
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

	public override void Down()
	{
	}
}
