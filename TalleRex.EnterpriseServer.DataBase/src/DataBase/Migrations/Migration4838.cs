/*
 * Creates the IntuneAppsOrgsDeviceSettings link table, if absent, pairing IntuneAppsOrgs rows with
 * WinAgentSettings rows.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4838, "User Story 14850: [Intune Apps] Assign to Device Settings")]
public class Migration4838 : Migration
{
    public override void Up()
    {
        // The composite primary key allows each pair only once. Both foreign keys cascade, so
        // deleting either parent row removes its links. The existence check matches the table name
        // only, in any schema.
        Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'IntuneAppsOrgsDeviceSettings')
BEGIN
CREATE TABLE [dbo].IntuneAppsOrgsDeviceSettings(
	[IntuneAppsOrgsId] [INT] NOT NULL,
	[SettingId] [INT] NOT NULL,
 CONSTRAINT [PK_IntuneAppsOrgsDeviceSettings] PRIMARY KEY CLUSTERED
	(
		[IntuneAppsOrgsId] ASC,
		[SettingId] ASC
	),
	CONSTRAINT [FK_IntuneAppsOrgsDeviceSettings_IntuneAppsOrgs] FOREIGN KEY([IntuneAppsOrgsId]) REFERENCES [dbo].IntuneAppsOrgs ([Id]) ON DELETE CASCADE,
	CONSTRAINT [FK_IntuneAppsOrgsDeviceSettings_WinAgentSettings] FOREIGN KEY([SettingId]) REFERENCES [dbo].WinAgentSettings ([Id]) ON DELETE CASCADE,
)
END
GO
");
    }

    public override void Down()
    {
    }
}
