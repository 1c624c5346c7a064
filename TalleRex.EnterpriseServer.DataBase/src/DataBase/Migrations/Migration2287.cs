/*
 * Replaces the DeleteAuditLogRecords stored procedure. It deletes audit log rows within the
 * caller's user scope, filtered by date range, source, task, item and severity, and reports how
 * many rows matched. Up drops any existing copy and recreates it. Down refuses to run.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2287, "Improves ability to schedule removal of distinct types and Severity Levels from Audit Log")]
    public class Migration2287 : Migration
    {
        public override void Up()
        {
			// Empty strings, an ItemID of 0 and a negative SeverityID each mean no filter on that
			// column. For example, SeverityID -1 deletes every severity while 2 deletes only
			// severity 2. '__BLANK' also selects rows whose ItemName is empty. The COUNT uses the
			// same WHERE as the DELETE, so @RecordsCount reports the rows matched just before
			// removal. It stays 0 when the rights check raises its error. Actors with RoleID 1
			// also reach rows whose UserID is NULL, and both StartDate bounds are inclusive.
			Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteAuditLogRecords')
DROP PROCEDURE [dbo].[DeleteAuditLogRecords]
GO
CREATE PROCEDURE[dbo].[DeleteAuditLogRecords]
(
	@RecordsCount int output,
	@ActorID int,
	@UserID int,
	@ItemID int,
	@ItemName nvarchar(100),
	@StartDate datetime,
	@EndDate datetime,
	@SeverityID int,
	@SourceName varchar(100),
	@TaskName varchar(100)
)
AS

SET @RecordsCount = 0
IF dbo.CheckActorUserRights(@ActorID, @UserID) = 0
BEGIN
RAISERROR('You are not allowed to access this account', 16, 1)
RETURN
END

DECLARE @IsAdmin bit
SET @IsAdmin = 0
IF EXISTS(SELECT UserID FROM Users WHERE UserID = @ActorID AND RoleID = 1)
SET @IsAdmin = 1

SELECT @RecordsCount = COUNT(*) FROM AuditLog
WHERE(dbo.CheckUserParent(@UserID, UserID) = 1 OR(UserID IS NULL AND @IsAdmin = 1))
AND StartDate BETWEEN @StartDate AND @EndDate
AND((@SourceName = '') OR(@SourceName <> '' AND SourceName = @SourceName))
AND((@TaskName = '') OR(@TaskName <> '' AND TaskName = @TaskName))
AND((@ItemID = 0) OR(@ItemID > 0 AND ItemID = @ItemID))
AND((@ItemName = '') OR(@ItemName <> '' AND ItemName LIKE @ItemName) OR(@itemName = '__BLANK' AND ItemName = ''))
AND((@SeverityID < 0) OR(@SeverityID >= 0 AND @SeverityID = SeverityID))

DELETE FROM AuditLog
WHERE(dbo.CheckUserParent(@UserID, UserID) = 1 OR(UserID IS NULL AND @IsAdmin = 1))
AND StartDate BETWEEN @StartDate AND @EndDate
AND((@SourceName = '') OR(@SourceName <> '' AND SourceName = @SourceName))
AND((@TaskName = '') OR(@TaskName <> '' AND TaskName = @TaskName))
AND((@ItemID = 0) OR(@ItemID > 0 AND ItemID = @ItemID))
AND((@ItemName = '') OR(@ItemName <> '' AND ItemName LIKE @ItemName)  OR(@itemName = '__BLANK' AND ItemName = ''))
AND((@SeverityID < 0) OR(@SeverityID >= 0 AND @SeverityID = SeverityID))
RETURN
GO
");
		}

        /// <summary>
        /// Rolling back past this version fails with NotSupportedException.
        /// </summary>
        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
