/*
 * Replaces the GetBackgroundTaskLogsNext procedure, which returns a task's log rows whose LogID is
 * greater than the one given, in ascending LogID order.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(2231, "GetBackgroundTaskLogsNext procedure")]
	public class Migration2231 : Migration
	{

		public override void Up()
		{
			// A caller passes the last LogID it saw, e.g. 120, to get rows 121 onward.
			base.Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetBackgroundTaskLogsNext')
DROP PROCEDURE GetBackgroundTaskLogsNext
GO
CREATE PROCEDURE [dbo].[GetBackgroundTaskLogsNext]
(
	@TaskID INT,
	@LogID INT
)
AS

SELECT
	L.LogID,
	L.TaskID,
	L.Date,
	L.ExceptionStackTrace,
	L.InnerTaskStart,
	L.Severity,
	L.Text,
	L.XmlParameters
FROM BackgroundTaskLogs AS L WITH(NOLOCK)
WHERE L.TaskID = @TaskID and l.LogID > @LogID
ORDER BY L.LogID
GO
");
		}
		public override void Down()
		{
			throw new System.NotImplementedException();
		}
	}
}
