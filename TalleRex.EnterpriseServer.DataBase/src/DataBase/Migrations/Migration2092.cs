#if NETCOREAPP
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2092, "Update create personal folder Scheduled Task params")]
    public class Migration2092 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
                UPDATE [ScheduleTaskParameters] SET ParameterID='USER_IDS', DataTypeID='List' WHERE TaskID = 'SCHEDULE_TASK_CREATE_PERSONAL_FOLDER' AND ParameterID = 'USER_ID'
                UPDATE [ScheduleTaskParameters] SET ParameterID='DRIVE_LETTER' WHERE TaskID = 'SCHEDULE_TASK_CREATE_PERSONAL_FOLDER' AND ParameterID = 'FOLDER_NAME'
                UPDATE [ScheduleTaskParameters] SET ParameterID='AVAILABLE_NUMBER_FOLDERS', DataTypeID='Integer' WHERE TaskID = 'SCHEDULE_TASK_CREATE_PERSONAL_FOLDER' AND ParameterID = 'FOLDER_EXIST'
                INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
                VALUES ('SCHEDULE_TASK_CREATE_PERSONAL_FOLDER', 'AVAILABLE_SPACE', 'Int', null, 8);
            ");
        }

        public override void Down()
        {
        }
    }
}
#endif
