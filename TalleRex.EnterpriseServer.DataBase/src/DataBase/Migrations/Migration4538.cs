/*
 * Replaces CreateUserRuleMicrosoft365Groups with a version keyed by MailNickname, indexed on
 * RuleId, with deletes cascading from CreateUserRules.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4538, "#13312 Active User Creation Rule Builder (Customer-Level Defaults)")]
    public class Migration4538 : Migration
    {
        public override void Up()
        {
            // The rebuild runs only while the old ObjectId column exists, so a rerun on the new
            // table does nothing. Dropping the table discards all its rows; they are not carried
            // over.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRuleMicrosoft365Groups' AND COLUMN_NAME='ObjectId')
BEGIN
DROP TABLE CreateUserRuleMicrosoft365Groups

CREATE TABLE CreateUserRuleMicrosoft365Groups (
		Id int IDENTITY PRIMARY KEY,
        RuleId int NOT NULL,
		MailNickname NVARCHAR(50) NOT NULL
    );
CREATE INDEX IX_CreateUserRuleMicrosoft365Groups_RuleId on CreateUserRuleMicrosoft365Groups (RuleId);

ALTER TABLE [dbo].[CreateUserRuleMicrosoft365Groups] WITH CHECK ADD  CONSTRAINT [FK_CreateUserRuleMicrosoft365Groups_CreateUserRules] FOREIGN KEY([RuleId])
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
