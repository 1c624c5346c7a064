/*
 * Creates the tables behind user creation rules. A named rule owns conditions, each holding an
 * optional job title, department and location id. Each condition in turn owns lists of groups,
 * distribution lists, Microsoft 365 group object ids, SharePoint site permissions, share folders
 * and RDS collections. Every child table has an indexed ConditionId tied to
 * CreateUserRuleConditions with cascading delete. Deleting a rule therefore removes its conditions
 * and then everything under them.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Tables are created in dependency order, rules first, then conditions, then the children,
    /// because each foreign key needs its referenced table to exist when its batch runs.
    /// </summary>
    [Migration(4513, "#13312: Active User Creation Rule Builder (Customer-Level Defaults)")]
    public class Migration4513 : Migration
    {
        /// <summary>
        /// Each block checks information_schema.columns for the table name. A table always has at
        /// least one column, so this works as a table-exists test and lets the script run again
        /// without error.
        /// </summary>
        public override void Up()
        {
            // Only the rule and condition links are enforced by keys here; LocationId and
            // RdsCollectionId are plain ints. Condition fields are nullable, while every value
            // column in the child tables is NOT NULL. Object and list ids use NVARCHAR(36), the
            // length of a GUID in text form, and SiteUrl allows 2000 characters.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRules')
BEGIN
CREATE TABLE CreateUserRules (
		Id int IDENTITY PRIMARY KEY,
        RuleName NVARCHAR(256) NOT NULL
    );
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRuleConditions')
BEGIN
CREATE TABLE CreateUserRuleConditions (
		Id int IDENTITY PRIMARY KEY,
        RuleId int NOT NULL,
		JobTitle NVARCHAR(50),
		Department NVARCHAR(50),
		LocationId int
    );
CREATE INDEX IX_CreateUserRuleConditions_RuleId on CreateUserRuleConditions (RuleId);

ALTER TABLE [dbo].[CreateUserRuleConditions] WITH CHECK ADD  CONSTRAINT [FK_CreateUserRuleConditions_CreateUserRules] FOREIGN KEY([RuleId])
		REFERENCES [dbo].[CreateUserRules] ([Id])
		ON DELETE CASCADE;

END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRuleGroups')
BEGIN
CREATE TABLE CreateUserRuleGroups (
		Id int IDENTITY PRIMARY KEY,
        ConditionId int NOT NULL,
		[Name] NVARCHAR(50)
    );
CREATE INDEX IX_CreateUserRuleGroups_ConditionId on CreateUserRuleGroups (ConditionId);

ALTER TABLE [dbo].[CreateUserRuleGroups] WITH CHECK ADD  CONSTRAINT [FK_CreateUserRuleGroups_CreateUserRuleConditions] FOREIGN KEY([ConditionId])
		REFERENCES [dbo].[CreateUserRuleConditions] ([Id])
		ON DELETE CASCADE;

END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRuleDLists')
BEGIN
CREATE TABLE CreateUserRuleDLists (
		Id int IDENTITY PRIMARY KEY,
        ConditionId int NOT NULL,
		[Name] NVARCHAR(50) NOT NULL
    );
CREATE INDEX IX_CreateUserRuleDLists_ConditionId on CreateUserRuleDLists (ConditionId);

ALTER TABLE [dbo].[CreateUserRuleDLists] WITH CHECK ADD  CONSTRAINT [FK_CreateUserRuleDLists_CreateUserRuleConditions] FOREIGN KEY([ConditionId])
		REFERENCES [dbo].[CreateUserRuleConditions] ([Id])
		ON DELETE CASCADE;

END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRuleMicrosoft365Groups')
BEGIN
CREATE TABLE CreateUserRuleMicrosoft365Groups (
		Id int IDENTITY PRIMARY KEY,
        ConditionId int NOT NULL,
		ObjectId NVARCHAR(36) NOT NULL
    );
CREATE INDEX IX_CreateUserRuleMicrosoft365Groups_ConditionId on CreateUserRuleMicrosoft365Groups (ConditionId);

ALTER TABLE [dbo].[CreateUserRuleMicrosoft365Groups] WITH CHECK ADD  CONSTRAINT [FK_CreateUserRuleMicrosoft365Groups_CreateUserRuleConditions] FOREIGN KEY([ConditionId])
		REFERENCES [dbo].[CreateUserRuleConditions] ([Id])
		ON DELETE CASCADE;

END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRuleSharePointPermissions')
BEGIN
CREATE TABLE CreateUserRuleSharePointPermissions (
		Id int IDENTITY PRIMARY KEY,
        ConditionId int NOT NULL,
        Permission int NOT NULL,
		SiteUrl NVARCHAR(2000) NOT NULL,
		SiteListId NVARCHAR(36) NOT NULL
    );
CREATE INDEX IX_CreateUserRuleSharePointPermissions_ConditionId on CreateUserRuleSharePointPermissions (ConditionId);

ALTER TABLE [dbo].[CreateUserRuleSharePointPermissions] WITH CHECK ADD  CONSTRAINT [FK_CreateUserRuleSharePointPermissions_CreateUserRuleConditions] FOREIGN KEY([ConditionId])
		REFERENCES [dbo].[CreateUserRuleConditions] ([Id])
		ON DELETE CASCADE;

END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRuleShareFolders')
BEGIN
CREATE TABLE CreateUserRuleShareFolders (
		Id int IDENTITY PRIMARY KEY,
        ConditionId int NOT NULL,
		ShareFolder NVARCHAR(256) NOT NULL,
		AccessType NVARCHAR(36) NOT NULL
    );
CREATE INDEX IX_CreateUserRuleShareFolders_ConditionId on CreateUserRuleShareFolders (ConditionId);

ALTER TABLE [dbo].[CreateUserRuleShareFolders] WITH CHECK ADD  CONSTRAINT [FK_CreateUserRuleShareFolders_CreateUserRuleConditions] FOREIGN KEY([ConditionId])
		REFERENCES [dbo].[CreateUserRuleConditions] ([Id])
		ON DELETE CASCADE;

END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRuleRdsCollections')
BEGIN
CREATE TABLE CreateUserRuleRdsCollections (
		Id int IDENTITY PRIMARY KEY,
        ConditionId int NOT NULL,
        RdsCollectionId int NOT NULL
    );
CREATE INDEX IX_CreateUserRuleRdsCollections_ConditionId on CreateUserRuleRdsCollections(ConditionId);

ALTER TABLE [dbo].[CreateUserRuleRdsCollections] WITH CHECK ADD  CONSTRAINT [FK_CreateUserRuleRdsCollections_CreateUserRuleConditions] FOREIGN KEY([ConditionId])
		REFERENCES [dbo].[CreateUserRuleConditions] ([Id])
		ON DELETE CASCADE;

END
GO
");
        }

        public override void Down()
        {
        }
    }
}
