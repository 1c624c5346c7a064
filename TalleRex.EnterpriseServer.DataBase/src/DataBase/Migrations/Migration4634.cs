/*
 * Creates a link table tying user-creation rules to app-org rows, skipping it if a table of that
 * name already has columns; Down leaves the table in place.
 */
using System.Data;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4634L, "User Story 13823: [Intune Apps] Create User Rule")]
    public class Migration4634 : Migration
    {
        public override void Up()
        {
            // RuleId is indexed for lookups by rule, and both foreign keys cascade, so deleting a
            // rule or an app-org row deletes its links; CreateUserRules and IntuneAppsOrgs must
            // already exist.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRulesIntuneAppsOrgs')
BEGIN

CREATE TABLE [dbo].[CreateUserRulesIntuneAppsOrgs](
	Id int IDENTITY PRIMARY KEY,
    [RuleId] [int] NOT NULL,
	[IntuneAppOrgId] [int] NOT NULL
)

CREATE INDEX IX_CreateUserRulesIntuneAppsOrgs_RuleId on CreateUserRulesIntuneAppsOrgs (RuleId);

ALTER TABLE [dbo].[CreateUserRulesIntuneAppsOrgs] WITH CHECK ADD  
        CONSTRAINT [FK_CreateUserRulesIntuneAppsOrgs_CreateUserRules] FOREIGN KEY([RuleId])
		REFERENCES [dbo].[CreateUserRules] ([Id])
		ON DELETE CASCADE

ALTER TABLE [dbo].[CreateUserRulesIntuneAppsOrgs] CHECK CONSTRAINT [FK_CreateUserRulesIntuneAppsOrgs_CreateUserRules]

ALTER TABLE [dbo].[CreateUserRulesIntuneAppsOrgs] WITH CHECK ADD  
        CONSTRAINT [FK_CreateUserRulesIntuneAppsOrgs_IntuneAppsOrgs] FOREIGN KEY([IntuneAppOrgId])
		REFERENCES [dbo].[IntuneAppsOrgs] ([Id])
		ON DELETE CASCADE

ALTER TABLE [dbo].[CreateUserRulesIntuneAppsOrgs] CHECK CONSTRAINT [FK_CreateUserRulesIntuneAppsOrgs_IntuneAppsOrgs]

END
GO
        ");
        }

        public override void Down()
        {
        }
    }
}
