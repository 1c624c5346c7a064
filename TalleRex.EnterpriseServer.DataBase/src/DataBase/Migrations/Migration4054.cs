/*
 * Creates the UsersPIMEligibleRoles table, linking a user ID to a role identifier of up to 36
 * characters, unless information_schema already lists columns for a table of that name. Its
 * foreign key to Users cascades deletes, so removing a user removes its rows.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4054, "#10588: Add PIM features to PAM workflow")]
public class Migration4054 : Migration
{
    public override void Up()
	{
        Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'UsersPIMEligibleRoles')
BEGIN
	CREATE TABLE [dbo].[UsersPIMEligibleRoles](
		[Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
		[UserId] [int] NOT NULL,
		[PimEntraRoleId] [nvarchar](36) NOT NULL,
	)

	ALTER TABLE [dbo].[UsersPIMEligibleRoles]  WITH CHECK ADD  CONSTRAINT [FK_UsersPIMEligibleRoles_Users] FOREIGN KEY([UserId])
	REFERENCES [dbo].[Users] ([UserID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[UsersPIMEligibleRoles] CHECK CONSTRAINT [FK_UsersPIMEligibleRoles_Users]
END
GO
");
    }

    /// <summary>
    /// Down throws, so the table stays once created.
    /// </summary>
    public override void Down()
    {
        throw new NotSupportedException();
    }
}
