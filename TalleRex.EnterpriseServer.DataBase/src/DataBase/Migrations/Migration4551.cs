/*
 * Up adds a nullable UserId to CheckInApprovalRequests. It then backfills that column for head
 * requests, meaning rows with no TimeEntryPointId, from the time entries of the requests grouped
 * under them.
 */
using FluentMigrator;

#region #13315 Add UserId to CheckInApprovalRequests for per-user daily approval requests

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4551, "[#13315] Add UserId to CheckInApprovalRequests for per-user daily approval head requests")]
    public class Migration4551 : Migration
    {
        public override void Up()
        {
            // GO ends the batch after the ALTER. SQL Server compiles a whole batch before running
            // it, so an UPDATE in the same batch could not refer to the new UserId column. A child
            // belongs to a head when its DailyGroupId or WeeklyGroupId equals the head's Id. CROSS
            // APPLY drops heads that have no such child, so those heads stay NULL. TOP 1 has no
            // ORDER BY, so when children map to different users, which one is written is not
            // fixed. The UserId IS NULL test leaves values that are already set unchanged.
            Execute.Sql(@"
-- Add UserId column to CheckInApprovalRequests table
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'[dbo].[CheckInApprovalRequests]') AND name = 'UserId')
BEGIN
    ALTER TABLE [dbo].[CheckInApprovalRequests]
    ADD [UserId] INT NULL;
END
GO

-- Update existing head requests (where TimeEntryPointId is NULL) to set UserId based on their child requests
UPDATE head
SET head.UserId = child_user.UserId
FROM [dbo].[CheckInApprovalRequests] head
CROSS APPLY (
    SELECT TOP 1 te.UserId
    FROM [dbo].[CheckInApprovalRequests] child
    INNER JOIN [dbo].[TimeEntryPoints] tep ON tep.Id = child.TimeEntryPointId
    INNER JOIN [dbo].[TimeEntries] te ON te.Id = tep.TimeEntryId
    WHERE (child.DailyGroupId = head.Id OR child.WeeklyGroupId = head.Id)
        AND child.TimeEntryPointId IS NOT NULL
) AS child_user
WHERE head.TimeEntryPointId IS NULL
    AND head.UserId IS NULL;
GO
");
        }

        public override void Down()
        {
        }
    }
}
#endregion
