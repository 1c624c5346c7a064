/*
 * Creates PimEligibleEntraGroups, which ties group IDs to a ServiceItems item, and
 * PamRequestEntraGroups, which ties group IDs and a display name to a PAM request. Each table is
 * created only when it is absent.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4066, "#10588: [PAM] Implement PAM for Azure Roles using a single workflow with our existing PAM system")]
    public class Migration4066 : Migration
    {
        public override void Up()
        {
            // The existence test looks for any column of a table with that name in
            // INFORMATION_SCHEMA, whatever its schema. ON DELETE CASCADE removes the group rows
            // when the owning item or request is deleted. WITH CHECK validates existing rows while
            // adding each key, and the CHECK CONSTRAINT that follows keeps the key enabled.
            // Neither table has a unique key on GroupId, so the same group can be stored more than
            // once for one owner.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'PimEligibleEntraGroups')
	BEGIN
	CREATE TABLE [dbo].[PimEligibleEntraGroups](
		[Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
		[OrgItemId] [int] NOT NULL,
		[GroupId] [nvarchar](36) NOT NULL
	)
	ALTER TABLE [dbo].[PimEligibleEntraGroups] WITH CHECK ADD  CONSTRAINT [FK_PimEligibleEntraGroups_ServiceItems] FOREIGN KEY([OrgItemId])
	REFERENCES [dbo].[ServiceItems] ([ItemId])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[PimEligibleEntraGroups] CHECK CONSTRAINT [FK_PimEligibleEntraGroups_ServiceItems]

END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'PamRequestEntraGroups')
BEGIN
	CREATE TABLE [dbo].[PamRequestEntraGroups](
		[Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
		[GroupId] [nvarchar](36) NOT NULL,
		[PAMRequestId] [int] NOT NULL,
		[DisplayNameHistory] [nvarchar](256) NOT NULL
	)
	ALTER TABLE [dbo].[PamRequestEntraGroups]  WITH CHECK ADD  CONSTRAINT [FK_PamRequestEntraGroups_PrivilegedAccessManagementRequest] FOREIGN KEY([PAMRequestId])
	REFERENCES [dbo].[PrivilegedAccessManagementRequest] ([Id])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[PamRequestEntraGroups] CHECK CONSTRAINT [FK_PamRequestEntraGroups_PrivilegedAccessManagementRequest]

END
GO

");
        }

        /// <summary>
        /// Down makes no changes, so both tables remain after a rollback.
        /// </summary>
        public override void Down()
        {
        }
    }
}
