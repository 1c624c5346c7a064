/*
 * Replaces the SharePoint Online mapped drives table with OneDrive shortcut tables. Shortcuts are
 * tied to an Exchange organization item, and per-user rows point at a shortcut and hold a drive
 * item ID.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The L suffix makes the version a long literal with the same value, 4076.
    /// </summary>
    [Migration(4076L, "#5671: Cloud Folders based on Sharepoint Online")]
    public class Migration4076 : Migration
    {
        /// <summary>
        /// Dropping SharepointOnlineMappedDrives discards its rows. The shortcuts table must be
        /// created before the users table, whose foreign key references it. Neither key cascades,
        /// so deleting a referenced row fails.
        /// </summary>
        public override void Up() => Execute.Sql(@"
IF EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES
           WHERE TABLE_NAME = N'SharepointOnlineMappedDrives')
BEGIN
	DROP TABLE SharepointOnlineMappedDrives
END

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'SharepointOnlineOneDriveShortcuts')
BEGIN
	CREATE TABLE [dbo].[SharepointOnlineOneDriveShortcuts](
		[Id] int NOT NULL PRIMARY KEY IDENTITY(1,1), 
		[OrgItemId] int NOT NULL,
		[SiteUrl] nvarchar(512),
		[ListId] uniqueidentifier,
		[ListName] NVARCHAR (512) NOT NULL,
		[Name] nvarchar(256),
		FOREIGN KEY (OrgItemId)  REFERENCES [dbo].[ExchangeOrganizations] ([ItemId]),
	)
END
GO
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'SharepointOnlineOneDriveShortcutUsers')
BEGIN
	CREATE TABLE [dbo].[SharepointOnlineOneDriveShortcutUsers](
		[Id] int NOT NULL PRIMARY KEY IDENTITY(1,1),		
		[UserPrincipalName] nvarchar(256),
		[ShortcutId] int NOT NULL,
		[DriveItemId] nvarchar(512),
		FOREIGN KEY (ShortcutId)  REFERENCES [dbo].[SharepointOnlineOneDriveShortcuts] ([Id]),
	)
END
GO");
        public override void Down() => throw new NotSupportedException();
    }
}
