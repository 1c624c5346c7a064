using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// How many runs of a task type the scheduler starts at once (ScheduleTasks.MaxNumberOfSimultaneousTasks, 0 or
    /// less: no limit), which Scheduler and TaskController read and set, 4493 and 4791 update and the task rows of
    /// 4580 on are inserted with. It stands between 4338, the last migration that inserts a task row by position
    /// with three values, and 4493.
    /// </summary>
    [Migration(4491, "Scheduled task types: the number of runs started at once")]
    public class Migration4491 : Migration
    {
        public override void Up()
        {
            if (!Schema.Table("ScheduleTasks").Column("MaxNumberOfSimultaneousTasks").Exists())
                Create.Column("MaxNumberOfSimultaneousTasks").OnTable("ScheduleTasks").AsInt32().NotNullable().WithDefaultValue(0);
        }

        public override void Down()
        {
        }
    }
}
