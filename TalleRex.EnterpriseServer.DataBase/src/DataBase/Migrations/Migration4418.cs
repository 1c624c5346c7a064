/*
 * Adds seven columns of scheduling settings to scheduling groups. Each column has its own
 * existence guard, so a rerun after a partial run adds only the columns still missing. Five are
 * BIT NOT NULL with default 0, which sets every existing group to 0 and leaves those options off
 * until changed.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4418, "#12926: [Telrivan] Move scheduling-related settings from Service Tickets Policy to Scheduling Groups Policy and add new option")]
    public class Migration4418 : Migration
    {
        public override void Up()
        {
            // TeamsChatConversationId (nvarchar(500)) and ProcessTheFollowingStatuses (ntext) are
            // nullable, so existing rows get NULL in them. The default constraints have no names
            // here, so SQL Server generates their names, and later scripts that drop these columns
            // must look those names up first.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'AddInternalNoteToTicket')
BEGIN
    ALTER TABLE SchedulingGroups ADD AddInternalNoteToTicket BIT NOT NULL DEFAULT 0
END
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'SendNotificationToTeamsChat')
BEGIN
    ALTER TABLE SchedulingGroups ADD SendNotificationToTeamsChat BIT NOT NULL DEFAULT 0
END
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'TeamsChatConversationId')
BEGIN
    ALTER TABLE SchedulingGroups ADD TeamsChatConversationId nvarchar(500) NULL
END

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'SendTeamsMessageToAffectedTechsByImmediateWorkPriority')
BEGIN
    ALTER TABLE SchedulingGroups ADD SendTeamsMessageToAffectedTechsByImmediateWorkPriority BIT NOT NULL DEFAULT 0
END

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'SendTeamsMessageToAffectedTechsBySchedulingPriority')
BEGIN
    ALTER TABLE SchedulingGroups ADD SendTeamsMessageToAffectedTechsBySchedulingPriority BIT NOT NULL DEFAULT 0
END

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'ScheduleOwnerOnly')
BEGIN
    ALTER TABLE SchedulingGroups ADD ScheduleOwnerOnly BIT NOT NULL DEFAULT 0
END

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'ProcessTheFollowingStatuses')
BEGIN
    ALTER TABLE SchedulingGroups ADD ProcessTheFollowingStatuses ntext NULL
END
GO
");
        }

        public override void Down()
        {
            // Rolling back is refused, so the added columns and their default constraints remain.
            throw new NotSupportedException();
        }
    }
}
