/*
 * Registers SQL Server 2025 as a hosting resource when version 4718 is applied. It adds a resource
 * group with id 57, a provider in that group, four service item types, seven quotas, and a new
 * default for the database-backup scheduled task's group list. Every insert has an existence
 * guard, so a rerun adds only the missing rows. The rows are linked through ids: the provider,
 * item types and quotas all carry group 57, and the database and user quotas point at item types
 * 388 and 389.
 */
using FluentMigrator;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// Version 4718 places this migration after Migration4717 in the runner's order. The two
	/// migrations touch separate tables.
	/// </summary>
	[Migration(4718,"#13847. Add SQL Server 2025")]
	public class Migration4718: Migration
	{
		/// <summary>
		/// The group row comes first because every later row names group 57. Item types 388 and 389
		/// are inserted before the quotas that name them as ItemTypeID, so those quota rows point
		/// at types already present. The remaining quotas carry no item type.
		/// </summary>
		public override void Up()
		{
			// The guards differ in scope. The group, provider and quota checks require the id,
			// group and name to match together, while the item-type checks test only ItemTypeID.
			// For example, a quota row with id 1058 under another name fails its check, and the
			// insert is attempted again. The final UPDATE runs only when the DATABASE_GROUP
			// default lacks the text MsSQL2025. It then replaces the whole semicolon-separated
			// list of key=label pairs instead of appending to it, so any other edits to that
			// default are overwritten.
			Execute.Sql(@"-----------------------------------------------------------------------------------
-- Add SQL Server 2025
-----------------------------------------------------------------------------------

IF NOT EXISTS (SELECT * FROM [dbo].[ResourceGroups] WHERE [GroupID] = '57' AND [GroupName] = 'MsSQL2025')
BEGIN
	INSERT [dbo].[ResourceGroups] ([GroupID], [GroupName], [GroupOrder], [GroupController], [ShowGroup])
	VALUES (57, N'MsSQL2025', 10, N'TalleRex.EnterpriseServer.Code.DatabaseServers.DatabaseServerController', 1)
END
GO


IF NOT EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderID]='1209' AND [GroupID]='57' AND [ProviderName]='MsSqlServer2025')
BEGIN
	INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery])
	VALUES (1209, 57, N'MsSqlServer2025', N'Microsoft SQL Server 2025', N'TalleRex.Providers.Database.MsSqlServer2025, TalleRex.Providers.Database.SqlServer', N'MSSQL', NULL)
END
GO


IF NOT EXISTS (SELECT * FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] = 388)
BEGIN
	INSERT [dbo].[ServiceItemTypes] ([ItemTypeID], [GroupID], [DisplayName], [TypeName], [TypeOrder], [CalculateDiskSpace], [CalculateBandwidth], [Suspendable], [Disposable], [Searchable], [Importable], [Backupable])
	VALUES (388, 57, N'MsSQL2025Database', N'TalleRex.Providers.Base.Database.SqlDatabase, TalleRex.Providers.Base', 1, 1, 0, 0, 1, 1, 1, 1)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] = 389)
BEGIN
	INSERT [dbo].[ServiceItemTypes] ([ItemTypeID], [GroupID], [DisplayName], [TypeName], [TypeOrder], [CalculateDiskSpace], [CalculateBandwidth], [Suspendable], [Disposable], [Searchable], [Importable], [Backupable])
	VALUES (389, 57, N'MsSQL2025User', N'TalleRex.Providers.Base.Database.SqlUser, TalleRex.Providers.Base', 1, 0, 0, 0, 1, 1, 1, 1)
END
GO


IF NOT EXISTS (SELECT * FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] = 390)
BEGIN
	INSERT [dbo].ServiceItemTypes ([ItemTypeID], [GroupID], [DisplayName], [TypeName], [TypeOrder], [CalculateDiskSpace], [CalculateBandwidth], [Suspendable], [Disposable], [Searchable], [Importable], [Backupable])
	VALUES (390, 57, N'MsSQL2025UnixDatabase', N'TalleRex.Providers.Base.Database.SqlDatabaseUnix, TalleRex.Providers.Base', 1, 1, 0, 0, 1, 1, 1, 1)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ServiceItemTypes] WHERE [ItemTypeID] = 391)
BEGIN
	INSERT [dbo].[ServiceItemTypes] ([ItemTypeID], [GroupID], [DisplayName], [TypeName], [TypeOrder], [CalculateDiskSpace], [CalculateBandwidth], [Suspendable], [Disposable], [Searchable], [Importable], [Backupable])
	VALUES (391, 57, N'MsSQL2025UnixUser', N'TalleRex.Providers.Base.Database.SqlUserUnix, TalleRex.Providers.Base', 1, 0, 0, 0, 1, 1, 1, 1)
END
GO


IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaID] = '1058' AND [GroupID] = '57' AND [QuotaName] = 'MsSQL2025.Databases')
BEGIN
	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota], [Editor])
	VALUES (1058, 57, 1, N'MsSQL2025.Databases', N'Databases', 2, 0, 388, NULL, NULL)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaID] = '1059' AND [GroupID] = '57' AND [QuotaName] = 'MsSQL2025.Users')
BEGIN
	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota], [Editor])
	VALUES (1059, 57, 2, N'MsSQL2025.Users', N'Users', 2, 0, 389, NULL, NULL)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaID] = '1060' AND [GroupID] = '57' AND [QuotaName] = 'MsSQL2025.MaxDatabaseSize')
BEGIN
	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota], [Editor])
	VALUES (1060, 57, 3, N'MsSQL2025.MaxDatabaseSize', N'Max Database Size', 3, 0, NULL, NULL, NULL)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaID] = '1061' AND [GroupID] = '57' AND [QuotaName] = 'MsSQL2025.MaxLogSize')
BEGIN
	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota], [Editor])
	VALUES (1061, 57, 4, N'MsSQL2025.MaxLogSize', N'Max Log Size', 3, 0, NULL, NULL, NULL)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaID] = '1062' AND [GroupID] = '57' AND [QuotaName] = 'MsSQL2025.Backup')
BEGIN
	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota], [Editor])
	VALUES (1062, 57, 5, N'MsSQL2025.Backup', N'Database Backups', 1, 0, NULL, NULL, NULL)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaID] = '1063' AND [GroupID] = '57' AND [QuotaName] = 'MsSQL2025.Restore')
BEGIN
	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota], [Editor])
	VALUES (1063, 57, 6, N'MsSQL2025.Restore', N'Database Restores', 1, 0, NULL, NULL, NULL)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaID] = '1064' AND [GroupID] = '57' AND [QuotaName] = 'MsSQL2025.Truncate')
BEGIN
	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota], [Editor])
	VALUES (1064, 57, 7, N'MsSQL2025.Truncate', N'Database Truncate', 1, 0, NULL, NULL, NULL)
END
GO

IF EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE [TaskID]= 'SCHEDULE_TASK_BACKUP_DATABASE' AND [ParameterID] = 'DATABASE_GROUP' AND [DefaultValue] NOT LIKE N'%MsSQL2025%')
BEGIN
	UPDATE [dbo].[ScheduleTaskParameters] SET [DefaultValue]= N'MsSQL2000=SQL Server 2000;MsSQL2005=SQL Server 2005;MsSQL2008=SQL Server 2008;MsSQL2012=SQL Server 2012;MsSQL2014=SQL Server 2014;MsSQL2016=SQL Server 2016;MsSQL2017=SQL Server 2017;MsSQL2017Unix=SQL Server 2017;MsSQL2019=SQL Server 2019;MsSQL2019Unix=SQL Server 2019;MsSQL2022=SQL Server 2022;MsSQL2022Unix=SQL Server 2022;MsSQL2025=SQL Server 2025;MsSQL2025Unix=SQL Server 2025;MySQL4=MySQL 4.0;MySQL4Unix=MySQL 4.0;MySQL5=MySQL 5.0;MySQL5Unix=MySQL 5.0;MySQL8=MySQL 8.0;MySQL8Unix=MySQL 8.0'
	WHERE [TaskID]= 'SCHEDULE_TASK_BACKUP_DATABASE' AND [ParameterID]='DATABASE_GROUP'
END
GO
");
		}

		/// <summary>
		/// Makes no changes, so rolling back this version leaves every row that Up inserted in
		/// place, and the backup task's default keeps its MsSQL2025 entries.
		/// </summary>
		public override void Down()
		{
		}
	}
}
