/*
 * Adds two BIT option columns to SchedulingGroups and creates the SchedulingInvitations table.
 * Each step is guarded by an existence check, so a database that already has the column or table
 * skips that step.
 */
using FluentMigrator;
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4467, "Add external notes and rescheduling link options to SchedulingGroups table")]
    public class Migration4467 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // NOT NULL with DEFAULT 0 lets each ALTER succeed on a populated table by filling
            // existing rows with 0. The column checks match on table name only, so a
            // SchedulingGroups table in any schema counts. In the new table, ON DELETE CASCADE
            // removes a user's invitations when that Users row is deleted.
            Execute.Sql(@"
-- Add AddSchedulingNoteToExternalNotes column to SchedulingGroups table
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'AddSchedulingNoteToExternalNotes')
BEGIN
    ALTER TABLE [dbo].[SchedulingGroups] ADD [AddSchedulingNoteToExternalNotes] BIT NOT NULL DEFAULT 0
END
GO

-- Add IncludeReschedulingLinkInNote column to SchedulingGroups table
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'IncludeReschedulingLinkInNote')
BEGIN
    ALTER TABLE [dbo].[SchedulingGroups] ADD [IncludeReschedulingLinkInNote] BIT NOT NULL DEFAULT 0
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'SchedulingInvitations')
BEGIN
    CREATE TABLE [dbo].[SchedulingInvitations](
        [SchedulingInvitationId] [int] IDENTITY(1,1) NOT NULL,
        [UserID] [int] NOT NULL,
        [TicketId] [int] NOT NULL,
        [AssignedTechnicianMemberId] [nvarchar](100) NULL,
        [ScheduledTime] [datetime] NULL,
        [Status] [int] NOT NULL,
        [LastInteractionTimestamp] [datetime] NOT NULL,
        [CreatedDate] [datetime] NOT NULL,
        [MembersAndScoresJson] [nvarchar](max) NULL,
        [ScheduleDurationInMinutes] [int] NULL,
        [ScheduleId] [int] NULL,
        [InvitationToken] [nvarchar](100) NULL,
        [AlternatePhoneNumber] [nvarchar](100) NULL,
        [ExpiredAt] [datetime] NULL
        CONSTRAINT [PK_SchedulingInvitations] PRIMARY KEY CLUSTERED ([SchedulingInvitationId] ASC),
        CONSTRAINT [FK_SchedulingInvitations_Users] FOREIGN KEY ([UserID]) REFERENCES [Users]([UserID]) ON DELETE CASCADE
    );
END
GO
");
        }

        /// <summary>
        /// Down is empty, so rolling back keeps both columns and the SchedulingInvitations table
        /// with its data.
        /// </summary>
        public override void Down()
        {
        }
    }
}
