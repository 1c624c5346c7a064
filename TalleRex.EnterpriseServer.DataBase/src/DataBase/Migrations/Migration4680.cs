/*
 * Creates three tables, one per delegation kind, and each one links a CreateUserRules row by
 * RuleId to an account name. Every table gets an identity key, an index on RuleId and a foreign
 * key that cascades deletes from CreateUserRules, so removing a rule also removes its delegate
 * rows. Each table is created only when no table of that name exists yet, which lets the migration
 * run again.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Add mailbox delegation tables to User Creation Rules:
    ///   CreateUserRuleFullAccessUsers  — Full Access mailbox delegates
    ///   CreateUserRuleSendAsUsers      — Send As delegates
    ///   CreateUserRuleSendOnBehalfUsers — Send on Behalf delegates
    /// Each row stores the mailbox account name under an AccountName column.
    /// </summary>
    [Migration(4680, "#13840: Add mailbox delegation tables to User Creation Rules")]
    public class Migration4680 : Migration
    {
        public override void Up()
        {
            // The existence test matches TABLE_NAME in any schema, so a table with the same name
            // elsewhere skips the whole block, including its index and key. CreateUserRules, with
            // an Id column, must already exist for the foreign keys to be added. Nothing stops the
            // same AccountName from appearing twice for one rule.
            Execute.Sql(@"
IF NOT EXISTS (
    SELECT * FROM INFORMATION_SCHEMA.TABLES
    WHERE TABLE_NAME = 'CreateUserRuleFullAccessUsers')
BEGIN
    CREATE TABLE [dbo].[CreateUserRuleFullAccessUsers] (
        [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
        [RuleId] INT NOT NULL,
        [AccountName] NVARCHAR(200) NOT NULL
    );
    CREATE INDEX [IX_CreateUserRuleFullAccessUsers_RuleId]
        ON [dbo].[CreateUserRuleFullAccessUsers] ([RuleId]);
    ALTER TABLE [dbo].[CreateUserRuleFullAccessUsers]
        WITH CHECK ADD CONSTRAINT
        [FK_CreateUserRuleFullAccessUsers_CreateUserRules]
        FOREIGN KEY ([RuleId])
        REFERENCES [dbo].[CreateUserRules] ([Id])
        ON DELETE CASCADE;
END

IF NOT EXISTS (
    SELECT * FROM INFORMATION_SCHEMA.TABLES
    WHERE TABLE_NAME = 'CreateUserRuleSendAsUsers')
BEGIN
    CREATE TABLE [dbo].[CreateUserRuleSendAsUsers] (
        [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
        [RuleId] INT NOT NULL,
        [AccountName] NVARCHAR(200) NOT NULL
    );
    CREATE INDEX [IX_CreateUserRuleSendAsUsers_RuleId]
        ON [dbo].[CreateUserRuleSendAsUsers] ([RuleId]);
    ALTER TABLE [dbo].[CreateUserRuleSendAsUsers]
        WITH CHECK ADD CONSTRAINT
        [FK_CreateUserRuleSendAsUsers_CreateUserRules]
        FOREIGN KEY ([RuleId])
        REFERENCES [dbo].[CreateUserRules] ([Id])
        ON DELETE CASCADE;
END

IF NOT EXISTS (
    SELECT * FROM INFORMATION_SCHEMA.TABLES
    WHERE TABLE_NAME = 'CreateUserRuleSendOnBehalfUsers')
BEGIN
    CREATE TABLE [dbo].[CreateUserRuleSendOnBehalfUsers] (
        [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
        [RuleId] INT NOT NULL,
        [AccountName] NVARCHAR(200) NOT NULL
    );
    CREATE INDEX [IX_CreateUserRuleSendOnBehalfUsers_RuleId]
        ON [dbo].[CreateUserRuleSendOnBehalfUsers] ([RuleId]);
    ALTER TABLE [dbo].[CreateUserRuleSendOnBehalfUsers]
        WITH CHECK ADD CONSTRAINT
        [FK_CreateUserRuleSendOnBehalfUsers_CreateUserRules]
        FOREIGN KEY ([RuleId])
        REFERENCES [dbo].[CreateUserRules] ([Id])
        ON DELETE CASCADE;
END
");
        }

        /// <summary>
        /// Down is empty, so a rollback leaves all three tables in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
