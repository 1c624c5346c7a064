/*
 * Adds an INITIATOR_EMAIL string parameter, at position 6, to the
 * SCHEDULE_TASK_IMPORT_AZURE_AD_USERS task.
 */
using FluentMigrator;
using System;
using System.Linq;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(38, "New parameter for Import AAD Users task")]
    public class Migration0038 : Migration
    {
        public override void Up()
        {
            // The guard matches both TaskID and ParameterID, so the insert still happens when the
            // task already has other parameters.
            this.Execute.Sql(
                @"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_IMPORT_AZURE_AD_USERS' AND ParameterID='INITIATOR_EMAIL')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_IMPORT_AZURE_AD_USERS', 'INITIATOR_EMAIL', 'String', null, 6);
END
GO
                ");
        }

        public override void Down()
        {
            // The parameter is not removed on rollback.
            throw new NotSupportedException();
        }
    }
}
