/*
 * Creates the ManagedDevice table and registers the scheduled task
 * SCHEDULE_TASK_AZURE_MANAGED_DEVICES_SYNC, which has one ORGANIZATION_ID string parameter. Each
 * of the three steps first checks for its own table or row, so running Up again adds only what is
 * missing. TaskType names a .NET type and its assembly.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4356, "#12460, [Devices] Add a new page - Unmanaged Devices")]
    public class Migration4356 : Migration
    {
        public override void Up()
        {
            // Registered is required, while IsCompliant, Activity and the text columns accept
            // NULL. Groups is stored as a single NVARCHAR(1000) value. The parameter row has no
            // default value and is placed first in order.
            Execute.Sql(
@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'ManagedDevice')
BEGIN
	CREATE TABLE [dbo].ManagedDevice (
        [Id] INT IDENTITY(1, 1) NOT NULL PRIMARY KEY,
        [OrgItemId] INT NOT NULL,
        [IsCompliant] BIT NULL,
        [DisplayName] NVARCHAR(255) NOT NULL,
		[DeviceId] UNIQUEIDENTIFIER NOT NULL,
		[ObjectId] UNIQUEIDENTIFIER NOT NULL,
		[Enabled] BIT NOT NULL,
		[OperatingSystem] NVARCHAR(50) NULL,		
		[Version] NVARCHAR(50) NULL,
		[JoinType] NVARCHAR(50) NULL,		
		[Owner] NVARCHAR(100) NULL,
		[UserPrincipalName] NVARCHAR(100) NULL,		
		[ManagementAgent] NVARCHAR(100) NULL,		
		[Registered] DATETIMEOFFSET NOT NULL,		
		[Activity] DATETIMEOFFSET NULL,
        [Groups] NVARCHAR(1000) NULL
	)	
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_AZURE_MANAGED_DEVICES_SYNC')
BEGIN
	INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) VALUES ('SCHEDULE_TASK_AZURE_MANAGED_DEVICES_SYNC', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.AzureManagedDevicesSyncTask, TalleRex.EnterpriseServer.Code', 1);
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_AZURE_MANAGED_DEVICES_SYNC' AND ParameterID = 'ORGANIZATION_ID')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
        VALUES ('SCHEDULE_TASK_AZURE_MANAGED_DEVICES_SYNC', 'ORGANIZATION_ID', 'String', NULL, 1);
END
"
            );

        }

        public override void Down()
        {
            // Down always throws, so this migration cannot be rolled back.
            throw new System.NotSupportedException();
        }
    }
}
