/*
 * Builds the create-user rule schema: a CreateUserRules table holding each rule's Name, JobTitle,
 * Department, LocationId and ServiceLevelId, plus six detail tables whose RuleId points back to a
 * rule. An existing CreateUserRules without a Name column is treated as an older layout and is
 * dropped together with its detail tables. Every table missing at that point is then created. Each
 * detail table gets an index on RuleId and a cascading foreign key, so deleting the rule with Id 5
 * also deletes each detail row whose RuleId is 5.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4521, "#13312: Active User Creation Rule Builder (Customer-Level Defaults)")]
    public class Migration4521 : Migration
    {
        /// <summary>
        /// The script is split into GO-separated batches. The drop check comes first, so the CREATE
        /// checks that follow find the tables gone once an old layout has been removed. A database
        /// already in the new layout passes through unchanged, because nothing is dropped and every
        /// CREATE is skipped.
        /// </summary>
        public override void Up()
        {
            // A table's presence is tested through information_schema.columns, which holds one row
            // for each column of an existing table. The drop branch runs only when CreateUserRules
            // exists but has no Name column. The detail tables are dropped before CreateUserRules,
            // the table their RuleId keys reference. These DROP TABLE statements have no existence
            // checks of their own, so all seven tables must exist when this branch runs.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRules')
	AND NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRules' AND COLUMN_NAME='Name')
BEGIN
	DROP TABLE CreateUserRuleRdsCollections;
	DROP TABLE CreateUserRuleShareFolders;
	DROP TABLE CreateUserRuleSharePointPermissions;
	DROP TABLE CreateUserRuleMicrosoft365Groups;
	DROP TABLE CreateUserRuleDLists;
	DROP TABLE CreateUserRuleGroups;
	DROP TABLE CreateUserRuleConditions;
	DROP TABLE CreateUserRules;
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRules')
BEGIN
CREATE TABLE CreateUserRules (
		Id int IDENTITY PRIMARY KEY,
        [Name] NVARCHAR(256) NOT NULL,
		JobTitle NVARCHAR(50),
		Department NVARCHAR(50),
		LocationId int,
		ServiceLevelId int
    );
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRuleGroups')
BEGIN
CREATE TABLE CreateUserRuleGroups (
		Id int IDENTITY PRIMARY KEY,
        RuleId int NOT NULL,
		[Name] NVARCHAR(50)
    );
CREATE INDEX IX_CreateUserRuleGroups_RuleId on CreateUserRuleGroups (RuleId);

ALTER TABLE [dbo].[CreateUserRuleGroups] WITH CHECK ADD  CONSTRAINT [FK_CreateUserRuleGroups_CreateUserRules] FOREIGN KEY([RuleId])
		REFERENCES [dbo].[CreateUserRules] ([Id])
		ON DELETE CASCADE;

END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRuleDLists')
BEGIN
CREATE TABLE CreateUserRuleDLists (
		Id int IDENTITY PRIMARY KEY,
        RuleId int NOT NULL,
		[Name] NVARCHAR(50) NOT NULL
    );
CREATE INDEX IX_CreateUserRuleDLists_RuleId on CreateUserRuleDLists (RuleId);

ALTER TABLE [dbo].[CreateUserRuleDLists] WITH CHECK ADD  CONSTRAINT [FK_CreateUserRuleDLists_CreateUserRules] FOREIGN KEY([RuleId])
		REFERENCES [dbo].[CreateUserRules] ([Id])
		ON DELETE CASCADE;

END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRuleMicrosoft365Groups')
BEGIN
CREATE TABLE CreateUserRuleMicrosoft365Groups (
		Id int IDENTITY PRIMARY KEY,
        RuleId int NOT NULL,
		ObjectId NVARCHAR(36) NOT NULL
    );
CREATE INDEX IX_CreateUserRuleMicrosoft365Groups_RuleId on CreateUserRuleMicrosoft365Groups (RuleId);

ALTER TABLE [dbo].[CreateUserRuleMicrosoft365Groups] WITH CHECK ADD  CONSTRAINT [FK_CreateUserRuleMicrosoft365Groups_CreateUserRules] FOREIGN KEY([RuleId])
		REFERENCES [dbo].[CreateUserRules] ([Id])
		ON DELETE CASCADE;

END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRuleSharePointPermissions')
BEGIN
CREATE TABLE CreateUserRuleSharePointPermissions (
		Id int IDENTITY PRIMARY KEY,
        RuleId int NOT NULL,
        Permission int NOT NULL,
		SiteUrl NVARCHAR(2000) NOT NULL,
		SiteListId NVARCHAR(36) NOT NULL
    );
CREATE INDEX IX_CreateUserRuleSharePointPermissions_RuleId on CreateUserRuleSharePointPermissions (RuleId);

ALTER TABLE [dbo].[CreateUserRuleSharePointPermissions] WITH CHECK ADD  CONSTRAINT [FK_CreateUserRuleSharePointPermissions_CreateUserRules] FOREIGN KEY([RuleId])
		REFERENCES [dbo].[CreateUserRules] ([Id])
		ON DELETE CASCADE;

END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRuleShareFolders')
BEGIN
CREATE TABLE CreateUserRuleShareFolders (
		Id int IDENTITY PRIMARY KEY,
        RuleId int NOT NULL,
		ShareFolder NVARCHAR(256) NOT NULL,
		AccessType NVARCHAR(36) NOT NULL
    );
CREATE INDEX IX_CreateUserRuleShareFolders_RuleId on CreateUserRuleShareFolders (RuleId);

ALTER TABLE [dbo].[CreateUserRuleShareFolders] WITH CHECK ADD  CONSTRAINT [FK_CreateUserRuleShareFolders_CreateUserRules] FOREIGN KEY([RuleId])
		REFERENCES [dbo].[CreateUserRules] ([Id])
		ON DELETE CASCADE;

END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRuleRdsCollections')
BEGIN
CREATE TABLE CreateUserRuleRdsCollections (
		Id int IDENTITY PRIMARY KEY,
        RuleId int NOT NULL,
        RdsCollectionId int NOT NULL
    );
CREATE INDEX IX_CreateUserRuleRdsCollections_RuleId on CreateUserRuleRdsCollections(RuleId);

ALTER TABLE [dbo].[CreateUserRuleRdsCollections] WITH CHECK ADD  CONSTRAINT [FK_CreateUserRuleRdsCollections_CreateUserRules] FOREIGN KEY([RuleId])
		REFERENCES [dbo].[CreateUserRules] ([Id])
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
