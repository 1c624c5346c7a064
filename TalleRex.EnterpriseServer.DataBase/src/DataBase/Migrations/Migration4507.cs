/*
 * Creates the PtoRequests table, which holds a user's request with its date range, reason, status
 * and approver, plus four single-column indexes on it. Every object is created only when absent,
 * so running the script again changes nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4507, "[#12660] Create PTO Requests table for PTO Request functionality")]
    public class Migration4507 : Migration
    {
        public override void Up()
        {
            // Status defaults to 0, which the inline comment maps to Pending, and CreatedDate and
            // UpdatedDate default to the UTC time of insert. Deleting a user deletes their
            // requests, but ApprovedBy uses NO ACTION. SQL Server rejects a second cascading path
            // from one table to Users, and under NO ACTION a user still named as approver cannot
            // be deleted. GO splits the script into batches so each guarded step runs on its own.
            Execute.Sql(@"
-- Create PTO Requests table
IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[PtoRequests]') AND type in (N'U'))
BEGIN
    CREATE TABLE [dbo].[PtoRequests] (
        [Id] int IDENTITY(1,1) NOT NULL,
        [UserId] int NOT NULL,
        [DateFrom] datetime2(7) NOT NULL,
        [DateTo] datetime2(7) NOT NULL,
        [Reason] nvarchar(1000) NOT NULL,
        [Status] int NOT NULL DEFAULT 0, -- 0=Pending, 1=Approved, 2=Rejected
        [CreatedDate] datetime2(7) NOT NULL DEFAULT GETUTCDATE(),
        [ApprovedBy] int NULL,
        [ApprovedDate] datetime2(7) NULL,
        [UpdatedDate] datetime2(7) NOT NULL DEFAULT GETUTCDATE(),
        
        CONSTRAINT [PK_PtoRequests] PRIMARY KEY CLUSTERED ([Id] ASC),
        
        CONSTRAINT [FK_PtoRequests_Users] FOREIGN KEY ([UserId]) 
            REFERENCES [dbo].[Users] ([UserID]) ON DELETE CASCADE,
            
        CONSTRAINT [FK_PtoRequests_ApprovedBy] FOREIGN KEY ([ApprovedBy]) 
            REFERENCES [dbo].[Users] ([UserID]) ON DELETE NO ACTION
    )
END
GO

-- Create indexes for better performance
IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_PtoRequests_UserId' AND object_id = OBJECT_ID('PtoRequests'))
BEGIN
    CREATE NONCLUSTERED INDEX [IX_PtoRequests_UserId] ON [dbo].[PtoRequests] ([UserId])
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_PtoRequests_Status' AND object_id = OBJECT_ID('PtoRequests'))
BEGIN
    CREATE NONCLUSTERED INDEX [IX_PtoRequests_Status] ON [dbo].[PtoRequests] ([Status])
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_PtoRequests_CreatedDate' AND object_id = OBJECT_ID('PtoRequests'))
BEGIN
    CREATE NONCLUSTERED INDEX [IX_PtoRequests_CreatedDate] ON [dbo].[PtoRequests] ([CreatedDate] DESC)
END
GO

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_PtoRequests_DateFrom' AND object_id = OBJECT_ID('PtoRequests'))
BEGIN
    CREATE NONCLUSTERED INDEX [IX_PtoRequests_DateFrom] ON [dbo].[PtoRequests] ([DateFrom])
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
