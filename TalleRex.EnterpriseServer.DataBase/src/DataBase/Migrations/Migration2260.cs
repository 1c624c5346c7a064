/*
 * Recreates GetBackgroundTaskLogsOldPage, which returns up to 100 of a task's log rows whose LogID
 * is below the given one, newest first.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2260, "Paging loading in Task details form  #1961")]
    public class Migration2260 : Migration
    {
        public override void Up()
        {
            // Passing the smallest LogID from one page fetches the next older page. NOLOCK reads
            // do not wait on writers but can see uncommitted rows.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetBackgroundTaskLogsOldPage')
DROP PROCEDURE GetBackgroundTaskLogsOldPage
GO

CREATE PROCEDURE [dbo].[GetBackgroundTaskLogsOldPage]
(
	@TaskID INT,
	@LogID INT
)
AS

SELECT TOP 100
	L.LogID,
	L.TaskID,
	L.Date,
	L.ExceptionStackTrace,
	L.InnerTaskStart,
	L.Severity,
	L.Text,
	L.XmlParameters
FROM BackgroundTaskLogs AS L WITH(NOLOCK)
WHERE L.TaskID = @TaskID and l.LogID < @LogID
ORDER BY L.LogID desc
GO
");
        }

        public override void Down()
        {
        }

    }
}
