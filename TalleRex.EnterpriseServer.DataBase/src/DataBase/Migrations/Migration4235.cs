/*
 * Adds an AUTO_CLOSE_THRESHOLD parameter, typed 'string' with default '55', to the mailbox space
 * report task when it is absent. It then makes ItemId and ExchangeAccountId in
 * ConnectWiseOversizedMailbox nullable.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4235, "#11875 - Mailboxes Space Report - CW Integration. Implement 'Auto-Close Enabled' feature")]
    public class Migration4235 : Migration
    {
        public override void Up()
        {
            // The declared variables exist only in the first batch, because GO ends it, and the
            // later batches do not use them. Each ALTER COLUMN runs only when its column exists,
            // so a database without the table skips it. The foreign key on ItemId stays in place
            // and accepts NULL.
            Execute.Sql(@"
DECLARE
    @TaskId nvarchar(100) = 'SCHEDULE_TASK_MAILBOXES_SPACE_REPORT',
    @TaskParameter_AutoCloseThreshold nvarchar(100) = 'AUTO_CLOSE_THRESHOLD'

--insert new task parameters
    IF NOT EXISTS (SELECT TOP 1 TaskID FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = @TaskId AND ParameterID = @TaskParameter_AutoCloseThreshold)
    BEGIN
        INSERT INTO [dbo].[ScheduleTaskParameters]
        VALUES(@TaskId, @TaskParameter_AutoCloseThreshold, 'string', '55', 1)
    END
    GO

    IF EXISTS(SELECT * FROM sys.columns WHERE [name] = N'ItemId' AND [object_id] = OBJECT_ID(N'ConnectWiseOversizedMailbox'))
    BEGIN
        ALTER TABLE dbo.ConnectWiseOversizedMailbox ALTER COLUMN ItemId int null;
    END
    GO

    IF EXISTS(SELECT * FROM sys.columns WHERE [name] = N'ExchangeAccountId' AND [object_id] = OBJECT_ID(N'ConnectWiseOversizedMailbox'))
    BEGIN
        ALTER TABLE dbo.ConnectWiseOversizedMailbox ALTER COLUMN ExchangeAccountId int null;
    END
    GO
");
        }

        public override void Down()
        {
        }
    }
}
