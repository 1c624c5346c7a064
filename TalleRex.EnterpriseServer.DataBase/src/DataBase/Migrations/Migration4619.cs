/*
 * Normalizes WORK_MODE values in ScheduleParameters to Hourly, Salary or All.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4619, "[#13047] Fix WORK_MODE parameter values - convert display text to enum names")]
	public class Migration4619 : Migration
	{
		public override void Up()
		{
			// The order matters here. The two exact renames must run before the catch-all, or
			// 'Hourly Employees' would fall into NOT IN and become 'All'. Rows whose
			// ParameterValue is NULL are left alone, because NOT IN gives unknown for NULL.
			Execute.Sql(@"
-- Fix 'Hourly Employees' -> 'Hourly'
UPDATE ScheduleParameters
SET ParameterValue = 'Hourly'
WHERE ParameterID = 'WORK_MODE' 
  AND ParameterValue = 'Hourly Employees';

-- Fix 'Salary Employees' -> 'Salary'
UPDATE ScheduleParameters
SET ParameterValue = 'Salary'
WHERE ParameterID = 'WORK_MODE' 
  AND ParameterValue = 'Salary Employees';

-- Fix any other invalid values to default 'All'
-- Valid values are: 'Hourly', 'Salary', 'All'
UPDATE ScheduleParameters
SET ParameterValue = 'All'
WHERE ParameterID = 'WORK_MODE' 
  AND ParameterValue NOT IN ('Hourly', 'Salary', 'All');
");
		}

		public override void Down()
		{
		}
	}
}
