/*
 * Registers the ticket-copy scheduled task along with its two parameters, the last-updated ticket
 * date and the page size.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3368, "#10611 Connectwise - Scheduled task to copy Tickets to Azure Search")]
public class Migration3368 : Migration
{
	public override void Up()
	{
		// The inserts give no column list, so the values follow the table's column order, which is
		// TaskID, TaskType and RoleID for ScheduleTasks. LAST_UPDATED_TICKET_DATE starts at the
		// string '01-01-1900', an early date, so the first run's cutoff precedes any ticket.
		// TICKETS_PAGE_SIZE starts at '10', and the parameter orders are 1 and 2. Each insert
		// checks for an existing row first, so a rerun adds nothing.
		Execute.Sql(@"IF NOT EXISTS (SELECT * FROM ScheduleTasks WHERE TaskId='SCHEDULE_TASK_CONNECT_WISE_TICKET')
BEGIN
	INSERT INTO ScheduleTasks
	VALUES('SCHEDULE_TASK_CONNECT_WISE_TICKET', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.ConnectWiseTicketTask, TalleRex.EnterpriseServer.Code', 1)
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_TICKET' AND ParameterID = 'LAST_UPDATED_TICKET_DATE')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_TICKET', 'LAST_UPDATED_TICKET_DATE', 'DateTime', '01-01-1900', 1)
END

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CONNECT_WISE_TICKET' AND ParameterID = 'TICKETS_PAGE_SIZE')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CONNECT_WISE_TICKET', 'TICKETS_PAGE_SIZE', 'Integer', '10', 2)
END
");
	}

	public override void Down()
	{
		throw new NotSupportedException();
	}
}
