/*
 * Creates the IntuneSettingsCatalog table and registers the
 * SCHEDULE_TASK_AZURE_INTUNE_SETTINGS_CATALOG_SYNC scheduled task row. Up runs these two steps in
 * that order. Each step checks for its object first, so a partly migrated database only receives
 * what it lacks.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4515, "#13302: [Device Settings] Add Intune Policies Tab with Settings Catalog Support in Device Templates")]
    public class Migration4515 : Migration
    {
        public override void Up()
        {
            CreateIntuneSettingsCatalogTable();
            CreateConfigurationSettingsSyncTask();
        }

        private void CreateIntuneSettingsCatalogTable()
        {
            // Existence is tested by table name alone, so an IntuneSettingsCatalog table of any
            // shape stops creation. Name and SettingId are the only required text columns, and Id
            // is filled by an identity counter starting at 1 and stepping by 1.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'IntuneSettingsCatalog')
BEGIN
    CREATE TABLE [dbo].[IntuneSettingsCatalog] (
        [Id] INT IDENTITY(1,1) NOT NULL,
        [Platform] NVARCHAR(25) NULL,
        [Category] NVARCHAR(255) NULL,
        [Name] NVARCHAR(255) NOT NULL,
        [DisplayName] NVARCHAR(1000) NULL,
        [Description] NVARCHAR(MAX) NULL,
        [SettingId] NVARCHAR(255) NOT NULL,
        [BaseUri] NVARCHAR(255) NULL,
        [OffsetUri] NVARCHAR(255) NULL,
        [UxBehavior] NVARCHAR(50) NULL,
        [Options] NVARCHAR(MAX) NULL
        CONSTRAINT [PK_IntuneSettingsCatalog] PRIMARY KEY CLUSTERED ([Id] ASC),
    );
END
");
        }

        private void CreateConfigurationSettingsSyncTask()
        {
            // TaskType is written as an assembly-qualified name: the full type name, a comma, then
            // the assembly name. The guard on TaskID keeps a second run from adding a duplicate
            // task.
            Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_AZURE_INTUNE_SETTINGS_CATALOG_SYNC')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) VALUES ('SCHEDULE_TASK_AZURE_INTUNE_SETTINGS_CATALOG_SYNC', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.AzureIntuneSettingsCatalogSyncTask, TalleRex.EnterpriseServer.Code', 1);
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
