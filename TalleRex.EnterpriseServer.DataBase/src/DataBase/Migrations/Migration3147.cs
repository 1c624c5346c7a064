/*
 * Three migrations write schedule-task and provider data: one repoints a schedule task's view
 * entry and seeds its two parameters, and two add provider rows. Every INSERT sits behind an
 * existence check, so a rerun adds no duplicate rows.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3147, "#3823: AzureBackups: new customer ")]
    public class Migration3147 : Migration
    {
        public override void Up()
        {
            // The parameter INSERT has no column list, so each row's five values must follow the
            // table's column order. The guard tests for any parameter of this task, so if even one
            // already exists, neither row is added.
            this.Execute.Sql(@"
UPDATE ScheduleTaskViewConfiguration
SET [Description] = '~/DesktopModules/TalleRex/ScheduleTaskControls/AzureBackupsImport.ascx'
WHERE TaskID = 'SCHEDULE_TASK_AZURE_BACKUPS_IMPORT'


IF NOT EXISTS(SELECT 1 FROM ScheduleTaskParameters WHERE TaskID='SCHEDULE_TASK_AZURE_BACKUPS_IMPORT')
BEGIN
	INSERT INTO ScheduleTaskParameters
	VALUES('SCHEDULE_TASK_AZURE_BACKUPS_IMPORT','ORG_ID','String',NULL,0),
	('SCHEDULE_TASK_AZURE_BACKUPS_IMPORT','APP_SECRET','String',NULL,1)
END
GO
");
        }
        public override void Down()
        {
        }
    }

    [Migration(3148, "Windows Server 2022 provider")]
    public class Migration3148 : Migration
    {
        public override void Up()
        {
            // Only the provider name is checked before the row is inserted with its fixed
            // ProviderID.
            this.Execute.Sql(@"
IF NOT EXISTS (SELECT NULL FROM [dbo].[Providers] WHERE [ProviderName] = N'Windows2022')
BEGIN
	INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery]) VALUES (2200, 1, N'Windows2022', N'Windows Server 2022', N'TalleRex.Providers.OS.Windows2022, TalleRex.Providers.OS.Windows', N'Windows2012', NULL)
END
GO");
        }
        public override void Down()
        {
        }
    }

    [Migration(3149, "#3841: SmarterMail - split to 2 providers")]
    public class Migration3149 : Migration
    {

        public override void Up()
        {
            // The INSERT runs only when its provider name is absent. The display-name UPDATE after
            // GO runs every time and touches zero rows if its target name is missing.
            this.Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderName] = 'SmarterMail17')
BEGIN
INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery]) VALUES(68, 4, N'SmarterMail17', N'SmarterMail 17+', N'TalleRex.Providers.Mail.SmarterMail17, TalleRex.Providers.Core.Mail.SmarterMail', N'SmarterMail100', NULL)
END
GO
UPDATE [dbo].[Providers] SET [DisplayName] = N'SmarterMail 15-16' WHERE [ProviderName] = 'SmarterMail15'
GO
");
        }
        public override void Down()
        {
        }
    }
}
