/*
 * Creates UsersPIMEligibleGroups, which ties a Users row to a group ID, only when no table of that
 * name has columns yet. Deleting a user removes its rows through the cascading foreign key.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4068, "#10588: [PAM] Implement PAM for Azure Roles using a single workflow with our existing PAM system")]
    public class Migration4068 : Migration
    {
        public override void Up()
        {
            // No unique key covers UserId together with PimEntraGroupId, so the same pair can be
            // stored more than once.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'UsersPIMEligibleGroups')
BEGIN
	CREATE TABLE [dbo].[UsersPIMEligibleGroups](
		[Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
		[UserId] [int] NOT NULL,
		[PimEntraGroupId] [nvarchar](36) NOT NULL,
	)

	ALTER TABLE [dbo].[UsersPIMEligibleGroups]  WITH CHECK ADD  CONSTRAINT [FK_UsersPIMEligibleGroups_Users] FOREIGN KEY([UserId])
	REFERENCES [dbo].[Users] ([UserID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[UsersPIMEligibleGroups] CHECK CONSTRAINT [FK_UsersPIMEligibleGroups_Users]
END
GO

");
        }

        public override void Down()
        {
        }
    }
}
