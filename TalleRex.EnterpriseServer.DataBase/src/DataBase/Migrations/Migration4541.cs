/*
 * Adds DailyGroupId and WeeklyGroupId to CheckInApprovalRequests, seeds each from the row's own Id
 * for request types 0 and 1, and indexes the non-null values. It then drops the unique index on
 * TimeEntryPointId and makes that column nullable. Finally, in one transaction, it deletes every
 * Declined or Pending request together with its time entry points and recomputes time entries from
 * the points that remain. Each schema step is guarded by an existence check.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4541, "[#13315] Add DailyGroupId and WeeklyGroupId fields to CheckInApprovalRequests")]
public class Migration4541: Migration
{
    public override void Up()
    {
        // The column is added and backfilled in separate Execute.Sql calls so that the UPDATE is
        // compiled after the column exists; in one batch it would fail on the unknown column name.
        Execute.Sql(@"IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CheckInApprovalRequests' AND COLUMN_NAME = 'DailyGroupId')
BEGIN
    ALTER TABLE [dbo].[CheckInApprovalRequests] ADD [DailyGroupId] INT NULL
END");

        // A type 0 request starts as its own daily group, so a row with Id 57 gets DailyGroupId
        // 57; rows already set are left alone.
        Execute.Sql(@"UPDATE [dbo].[CheckInApprovalRequests]
SET [DailyGroupId] = [Id]
WHERE [DailyGroupId] IS NULL AND [RequestType] = 0");

        // The filtered index leaves out NULL rows, such as type 1 rows, which this backfill leaves
        // without a daily group.
        Execute.Sql(@"IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_CheckInApprovalRequests_DailyGroupId')
BEGIN
    CREATE NONCLUSTERED INDEX [IX_CheckInApprovalRequests_DailyGroupId] 
    ON [dbo].[CheckInApprovalRequests] ([DailyGroupId])
    WHERE [DailyGroupId] IS NOT NULL
END");

        Execute.Sql(@"IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CheckInApprovalRequests' AND COLUMN_NAME = 'WeeklyGroupId')
BEGIN
    ALTER TABLE [dbo].[CheckInApprovalRequests] ADD [WeeklyGroupId] INT NULL
END");

        Execute.Sql(@"UPDATE [dbo].[CheckInApprovalRequests]
SET [WeeklyGroupId] = [Id]
WHERE [WeeklyGroupId] IS NULL AND [RequestType] = 1");

        Execute.Sql(@"IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_CheckInApprovalRequests_WeeklyGroupId')
BEGIN
    CREATE NONCLUSTERED INDEX [IX_CheckInApprovalRequests_WeeklyGroupId] 
    ON [dbo].[CheckInApprovalRequests] ([WeeklyGroupId])
    WHERE [WeeklyGroupId] IS NOT NULL
END");

        // The unique index must be dropped before the ALTER COLUMN below, because SQL Server will
        // not change a column that an index depends on.
        Execute.Sql(@"IF EXISTS (SELECT * FROM sys.indexes 
           WHERE name = 'IX_CheckInApprovalRequests_TimeEntryPointId_Unique' 
           AND object_id = OBJECT_ID('[dbo].[CheckInApprovalRequests]'))
BEGIN
    DROP INDEX [IX_CheckInApprovalRequests_TimeEntryPointId_Unique] 
    ON [dbo].[CheckInApprovalRequests]
END");

        Execute.Sql(@"IF EXISTS (SELECT * FROM information_schema.columns 
           WHERE TABLE_NAME = 'CheckInApprovalRequests' 
           AND COLUMN_NAME = 'TimeEntryPointId' 
           AND IS_NULLABLE = 'NO')
BEGIN
    ALTER TABLE [dbo].[CheckInApprovalRequests] 
    ALTER COLUMN [TimeEntryPointId] INT NULL
END");

        // Point ids go into #DeclinedPoints before the request rows holding them are deleted. Each
        // entry that still has points then gets Type 1 with its latest checkout date as EndDate,
        // or Type 0 with a null EndDate when no checkout point is left. For example, an entry
        // whose only checkout was pending goes back to an open check-in. Any error rolls back and
        // rethrows, so the migration fails.
        Execute.Sql(@"BEGIN TRANSACTION

BEGIN TRY
    -- Step 1: Store declined TimeEntryPointIds in a temp table
    SELECT DISTINCT TimeEntryPointId 
    INTO #DeclinedPoints
    FROM [dbo].[CheckInApprovalRequests]
    WHERE [Status] = 'Declined' OR [Status] = 'Pending'
    
    -- Step 2: Delete all declined CheckInApprovalRequests first
    DELETE FROM [dbo].[CheckInApprovalRequests]
    WHERE [Status] = 'Declined' OR [Status] = 'Pending'
    
    -- Step 3: Delete declined TimeEntryPoints (TimeEntryLinks will be cascaded automatically)
    DELETE FROM [dbo].[TimeEntryPoints]
    WHERE [Id] IN (SELECT TimeEntryPointId FROM #DeclinedPoints)
    
    -- Step 4: Update TimeEntries to correct Type and EndDate after point deletion
    UPDATE te
    SET 
        te.[Type] = CASE 
            WHEN lastCheckOut.PointDate IS NOT NULL THEN 1 -- CheckOut
            ELSE 0 -- CheckIn
        END,
        te.[EndDate] = lastCheckOut.PointDate,
        te.[LastUpdated] = GETDATE()
    FROM [dbo].[TimeEntries] te
    LEFT JOIN (
        SELECT 
            tep.TimeEntryId,
            MAX(tep.[Date]) as PointDate
        FROM [dbo].[TimeEntryPoints] tep
        WHERE tep.[Type] = 1 -- CheckOut type
        GROUP BY tep.TimeEntryId
    ) lastCheckOut ON te.[Id] = lastCheckOut.TimeEntryId
    WHERE te.[Id] IN (
        SELECT DISTINCT tep2.TimeEntryId 
        FROM [dbo].[TimeEntryPoints] tep2
    )
    
    -- Step 5: Clean up temp table
    DROP TABLE #DeclinedPoints
    
    COMMIT TRANSACTION
END TRY
BEGIN CATCH
    ROLLBACK TRANSACTION
    THROW
END CATCH");
    }

    public override void Down()
    {
    }
}
