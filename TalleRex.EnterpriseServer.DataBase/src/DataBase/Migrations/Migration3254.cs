/*
 * Redefines DeleteAuditLogRecords, which deletes AuditLog rows matching a set of filters and
 * returns the match count through @RecordsCount. It counts the matches first, then deletes them in
 * batches of 1000 until a batch removes fewer, which keeps each DELETE small.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3254, "Scheduled Task - Clean Audit Log bugfix ")]
    public class Migration3254 : Migration
    {
        public override void Up()
        {
            // An empty @SourceName, @TaskName or @ItemName, an @ItemID of 0, or a negative
            // @SeverityID turns that filter off. An @ItemName of '__BLANK' also matches rows whose
            // ItemName is empty. Rows with no UserID are included only when the actor has RoleID
            // 1. For example, 2500 matching rows go in batches of 1000, 1000 and 500, and the
            // batch of 500 ends the loop.
            Execute.Sql(@"
ALTER PROCEDURE[dbo].[DeleteAuditLogRecords]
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

IF dbo.CheckActorUserRights(@ActorID, @UserID) = 0
RAISERROR('You are not allowed to access this account', 16, 1)

DECLARE @IsAdmin bit
SET @IsAdmin = 0
SET @RecordsCount = 0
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


DECLARE @done bit = 0;
WHILE (@done = 0)
BEGIN
	DELETE TOP(1000) FROM AuditLog
	WHERE(dbo.CheckUserParent(@UserID, UserID) = 1 OR(UserID IS NULL AND @IsAdmin = 1))
	AND StartDate BETWEEN @StartDate AND @EndDate
	AND((@SourceName = '') OR(@SourceName <> '' AND SourceName = @SourceName))
	AND((@TaskName = '') OR(@TaskName <> '' AND TaskName = @TaskName))
	AND((@ItemID = 0) OR(@ItemID > 0 AND ItemID = @ItemID))
	AND((@ItemName = '') OR(@ItemName <> '' AND ItemName LIKE @ItemName)  OR(@itemName = '__BLANK' AND ItemName = ''))
	AND((@SeverityID < 0) OR(@SeverityID >= 0 AND @SeverityID = SeverityID))

    IF @@rowcount < 1000 SET @done = 1;
END;



RETURN
");
        }

        public override void Down()
        {
        }
    }
}
