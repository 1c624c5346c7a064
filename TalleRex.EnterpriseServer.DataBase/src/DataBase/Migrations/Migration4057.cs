/*
 * Adds a String parameter WHITE_LIST, with ParameterOrder 5, to the
 * SCHEDULE_TASK_AZURE_APPS_EXPIRATION_MAINTENANCE task. The IF NOT EXISTS check keeps a rerun from
 * adding a duplicate, and Down throws.
 */
using System;
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4057, "#10840: Azure Apps expiration maintenance")]
public class Migration4057 : Migration
{
	public override void Up()
	{
		Execute.Sql(@"
IF NOT EXISTS (select * from dbo.ScheduleTaskParameters where TaskID='SCHEDULE_TASK_AZURE_APPS_EXPIRATION_MAINTENANCE' AND ParameterID='WHITE_LIST')
BEGIN
	INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder) 
	VALUES ('SCHEDULE_TASK_AZURE_APPS_EXPIRATION_MAINTENANCE', 'WHITE_LIST', 'String', '', 5);
END
GO

");
	}

	public override void Down()
	{
		throw new NotSupportedException();
	}
}
