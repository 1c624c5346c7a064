/*
 * Replaces DeleteAuditLogRecords by dropping it when present and creating it again. The procedure
 * deletes matching AuditLog rows in batches of 1000 and adds each batch's @@rowcount to the
 * RecordsCount output. It stops once a batch removes fewer than 1000 rows and waits one second
 * between full batches.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4029, "#11030: Fix - Audit Log Cleanup Task Fails to Remove All Logs Older Than 3 Months")]
public class Migration4029 : Migration
{
    public override void Up()
    {
        // Admins, meaning RoleID 1, also remove rows whose UserID is NULL or absent from Users. An
        // empty source, task or item name, ItemID 0 and a negative SeverityID each turn their
        // filter off, and ItemName '__BLANK' matches empty names. With 2500 matching rows, the
        // loop deletes 1000, 1000 and then 500, pausing twice, and returns RecordsCount 2500.
        Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type_desc = N'SQL_STORED_PROCEDURE' AND name = N'DeleteAuditLogRecords')
DROP PROCEDURE DeleteAuditLogRecords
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

IF dbo.CheckActorUserRights(@ActorID, @UserID) = 0
RAISERROR('You are not allowed to access this account', 16, 1)

DECLARE @IsAdmin bit
SET @IsAdmin = 0
SET @RecordsCount = 0
IF EXISTS(SELECT UserID FROM Users WHERE UserID = @ActorID AND RoleID = 1)
SET @IsAdmin = 1

SET @RecordsCount = 0;
DECLARE @count int;
WHILE (1=1)
BEGIN
	DELETE TOP(1000) FROM AuditLog
	WHERE(dbo.CheckUserParent(@UserID, UserID) = 1 OR ((UserID IS NULL OR NOT EXISTS(SELECT U.UserID FROM Users AS U WHERE U.UserID = AuditLog.UserID)) AND @IsAdmin = 1))
	AND StartDate BETWEEN @StartDate AND @EndDate
	AND((@SourceName = '') OR (@SourceName <> '' AND SourceName = @SourceName))
	AND((@TaskName = '') OR (@TaskName <> '' AND TaskName = @TaskName))
	AND((@ItemID = 0) OR (@ItemID > 0 AND ItemID = @ItemID))
	AND((@ItemName = '') OR (@ItemName <> '' AND ItemName LIKE @ItemName) OR (@itemName = '__BLANK' AND ItemName = ''))
	AND((@SeverityID < 0) OR (@SeverityID >= 0 AND @SeverityID = SeverityID))

	SET @count = @@rowcount;
	SET @RecordsCount = @RecordsCount + @count;
	IF @count < 1000
        BREAK;
	WAITFOR DELAY '00:00:01';
END;

RETURN
GO
");
    }

    public override void Down()
    {
    }
}
