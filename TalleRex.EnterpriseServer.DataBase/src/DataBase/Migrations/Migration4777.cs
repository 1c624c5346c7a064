/*
 * Registers a Boolean LOG_NS_LOOKUP_DISABLED parameter for the domain expiration schedule task,
 * with default 'true' and parameter order 14.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4777, "DomainExpirationTask: add LOG_NS_LOOKUP_DISABLED parameter to surface hosting-plan WHOIS skip in audit log")]
	public class Migration4777 : Migration
	{
		public override void Up()
		{
			// The NOT EXISTS check on TaskID and ParameterID means a rerun inserts no duplicate
			// row.
			Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM [dbo].[ScheduleTaskParameters]
               WHERE [TaskID] = 'SCHEDULE_TASK_DOMAIN_EXPIRATION'
                 AND [ParameterID] = 'LOG_NS_LOOKUP_DISABLED')
BEGIN
    INSERT INTO [dbo].[ScheduleTaskParameters]
        ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder])
    VALUES
        ('SCHEDULE_TASK_DOMAIN_EXPIRATION', 'LOG_NS_LOOKUP_DISABLED', 'Boolean', 'true', 14)
END
");
		}

		public override void Down()
		{
			throw new System.NotSupportedException();
		}
	}
}
