/*
 * Reshapes check-in approval requests inside one transaction. A filtered unique index allows at
 * most one request per time entry point, and five new columns plus a foreign key add request types
 * and approval data. Each step has its own existence check, so the script can be rerun.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4473, "[#13166] Change TimeEntryPoints to CheckInApprovalRequests relationship from one-to-many to one-to-one + Add overtime fields")]
    public class Migration4473 : Migration
    {
        public override void Up()
        {
            // The index skips NULLs: any number of requests may have no time entry point, but a
            // non-null id may appear only once, and existing duplicates would make the index
            // creation fail. RequestType is NOT NULL with default 0, so existing rows get 0.
            // ApprovedById, ApprovalDate and the two week-range columns are nullable. A non-null
            // ApprovedById must match a Users.UserID.
            Execute.Sql(@"
BEGIN TRANSACTION;

-- Add unique constraint to CheckInApprovalRequests table to ensure one-to-one relationship
IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_CheckInApprovalRequests_TimeEntryPointId_Unique')
BEGIN
    CREATE UNIQUE NONCLUSTERED INDEX [IX_CheckInApprovalRequests_TimeEntryPointId_Unique] 
    ON [dbo].[CheckInApprovalRequests] ([TimeEntryPointId])
    WHERE [TimeEntryPointId] IS NOT NULL
END

-- Add new columns for overtime support
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CheckInApprovalRequests' AND COLUMN_NAME = 'RequestType')
BEGIN
    ALTER TABLE [dbo].[CheckInApprovalRequests] ADD [RequestType] INT NOT NULL DEFAULT(0) -- 0 = Normal
END

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CheckInApprovalRequests' AND COLUMN_NAME = 'ApprovedById')
BEGIN
    ALTER TABLE [dbo].[CheckInApprovalRequests] ADD [ApprovedById] INT NULL
END

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CheckInApprovalRequests' AND COLUMN_NAME = 'ApprovalDate')
BEGIN
    ALTER TABLE [dbo].[CheckInApprovalRequests] ADD [ApprovalDate] DATETIME NULL
END

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CheckInApprovalRequests' AND COLUMN_NAME = 'WeekRangeStart')
BEGIN
    ALTER TABLE [dbo].[CheckInApprovalRequests] ADD [WeekRangeStart] DATETIME NULL
END

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CheckInApprovalRequests' AND COLUMN_NAME = 'WeekRangeEnd')
BEGIN
    ALTER TABLE [dbo].[CheckInApprovalRequests] ADD [WeekRangeEnd] DATETIME NULL
END

-- Add foreign key for ApprovedById
IF NOT EXISTS (SELECT * FROM sys.foreign_keys WHERE name = 'FK_CheckInApprovalRequests_ApprovedById_Users_UserID')
BEGIN
    ALTER TABLE [dbo].[CheckInApprovalRequests]
    ADD CONSTRAINT [FK_CheckInApprovalRequests_ApprovedById_Users_UserID]
    FOREIGN KEY ([ApprovedById]) REFERENCES [dbo].[Users] ([UserID])
END

-- Foreign key constraint added successfully
-- All existing records will automatically have RequestType = 0 (Normal) due to DEFAULT constraint

COMMIT TRANSACTION;
        ");
        }

        public override void Down()
        {
        }
    }
}
