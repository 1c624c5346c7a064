/*
 * Creates a routing table, but only if no table of that name exists yet. Each row belongs to a
 * user and is deleted along with that user through the cascading foreign key.
 */
using System;
using FluentMigrator;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4410, "#12921, Implement Ticket Service Board Selector")]
    public class Migration4410: Migration
    {
        public override void Up()
        {
            // Apart from the identity key, every column except DestinationBoardId must be given a
            // value on insert.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'TicketBoardRouting')
BEGIN
    CREATE TABLE [dbo].[TicketBoardRouting] (
        [Id] INT PRIMARY KEY IDENTITY(1,1) NOT NULL,
        [UserID] INT NOT NULL,
        [Request] NVARCHAR(MAX) NOT NULL,
        [DestinationBoardId] INT NULL,
        [CompanyIdentifier] NVARCHAR(MAX) NOT NULL,
        [Validation] NVARCHAR(MAX) NOT NULL,
        [SourceBoardIds] NVARCHAR(MAX) NOT NULL,
        CONSTRAINT FK_TicketBoardRouting_Users FOREIGN KEY ([UserID]) 
            REFERENCES [dbo].[Users] ([UserID]) ON DELETE CASCADE
    )
END
GO");
        }

        public override void Down()
        {
            // Rolling back past this version fails, so the table stays once created.
            throw new NotSupportedException();
        }
    }
}
