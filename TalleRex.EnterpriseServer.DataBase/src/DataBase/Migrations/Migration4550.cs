/*
 * Up runs two statements in order. The first creates a filtered unique index on
 * CheckInApprovalRequests.TimeEntryPointId. The second deletes the notification template rows that
 * the old approval flow stored in UserSettings. Down restores neither.
 */
using FluentMigrator;

#region #13339 Remove old Time Entry Approval templates - being replaced by grouped approval logic

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4550, "[#13339] Remove old Time Entry Approval templates - being replaced by grouped approval logic")]
    public class Migration4550 : Migration
    {
        public override void Up()
        {
            // The WHERE clause makes uniqueness apply only to non-null values. Any number of rows
            // can have a NULL TimeEntryPointId, as head requests do, but two rows with
            // TimeEntryPointId 5 are rejected. If such duplicates already exist, CREATE UNIQUE
            // INDEX fails. The sys.indexes check skips the step when the index is already there.
            Execute.Sql(@"
-- Create unique index on TimeEntryPointId in CheckInApprovalRequests to enforce one-to-one relationship

IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_CheckInApprovalRequests_TimeEntryPointId_Unique' AND object_id = OBJECT_ID('[dbo].[CheckInApprovalRequests]'))
BEGIN
    CREATE UNIQUE NONCLUSTERED INDEX [IX_CheckInApprovalRequests_TimeEntryPointId_Unique]
        ON [dbo].[CheckInApprovalRequests] ([TimeEntryPointId])
        WHERE [TimeEntryPointId] IS NOT NULL
END
");

            // Each DELETE matches SettingsName exactly and acts across every user's settings, and
            // five names are removed in all. When no row matches, the statement deletes nothing
            // and raises no error, so a rerun is harmless.
            Execute.Sql(@"
-- Remove old Time Entry Approval Request Notification template settings
DELETE FROM [dbo].[UserSettings] 
WHERE [SettingsName] = N'TimeEntryApprovalRequestNotification'

GO

-- Remove old Time Entry Approval Request Notification For User template settings
DELETE FROM [dbo].[UserSettings] 
WHERE [SettingsName] = N'TimeEntryApprovalRequestNotificationForUser'

GO

-- Remove old Time Entry Approval Request Notification For Authorizers template settings
DELETE FROM [dbo].[UserSettings] 
WHERE [SettingsName] = N'TimeEntryApprovalRequestNotificationForAuthorizers'

GO

-- Remove old Multiple Time Entry Requests Notification (Bulk Approval) template settings
-- Note: This template was stored with key 'TimeEntryApprovalRequestForAuthorizers' and 'MultipleTimeEntryRequestsNotification'
DELETE FROM [dbo].[UserSettings] 
WHERE [SettingsName] IN (N'TimeEntryApprovalRequestForAuthorizers', N'MultipleTimeEntryRequestsNotification')

GO
        ");
        }

        public override void Down()
        {
        }
    }
}
#endregion
