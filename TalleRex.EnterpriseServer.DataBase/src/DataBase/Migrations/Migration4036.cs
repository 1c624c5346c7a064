/*
 * Adds resource group 120, then provider 2300 that belongs to it, then a sync scheduled task,
 * skipping each insert when a matching row already exists. The group is inserted first because the
 * provider row references GroupID 120.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4036, "#10907: ConnectWise Integration of Service Desk Plus Cloud and ConnectWise Manage")]
    public class Migration4036 : Migration
    {
        public override void Up()
        {
            // GO ends each batch, so every IF NOT EXISTS check sees the rows written by the
            // batches before it. The trailing empty batch adds nothing.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM [dbo].[ResourceGroups] WHERE [GroupName] = 'Wsus')
BEGIN
INSERT [dbo].[ResourceGroups] ([GroupID], [GroupName], [GroupOrder], [GroupController], [ShowGroup])
VALUES (120, N'Wsus', 20, NULL, 1);
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderName] = 'WSUS')
BEGIN
INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery]) 
VALUES (2300, 120, N'Wsus', N'WSUS', N'TalleRex.Core.Providers.Wsus.WsusServer, TalleRex.Core.Providers.Wsus', N'Wsus', 1)
END
GO

IF NOT EXISTS (select * from dbo.ScheduleTasks where TaskID='SCHEDULE_TASK_WSUS_SYNC')
BEGIN
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID) 
    VALUES ('SCHEDULE_TASK_WSUS_SYNC','TalleRex.EnterpriseServer.Code.SchedulerTasks.WsusSyncTask, TalleRex.EnterpriseServer.Code', 1);
END
GO


GO");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
