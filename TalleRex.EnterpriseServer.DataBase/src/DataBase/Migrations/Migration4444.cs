/*
 * Inserts one row into ScheduleTaskParameters for the domain expiration task, adding a Boolean
 * parameter set to true, unless that task and parameter pair already exists.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Add new schedule task parameter
    /// </summary>
    [Migration(4444, "#13082. [Domains] DNS Subdomain Status Validation Shows False Positives in Control Panel")]
    public class Migration4444 : Migration
    {
        public override void Up()
        {
            // The INSERT has no column list, so its five values must match the table's column
            // order and count.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_DOMAIN_EXPIRATION' AND ParameterID = 'EXCLUDE_SUBDOMAINS_FROM_CW_TICKET_CREATION')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_DOMAIN_EXPIRATION', 'EXCLUDE_SUBDOMAINS_FROM_CW_TICKET_CREATION', 'Boolean', 'true', 10)
END
GO");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
