/*
 * Extends CreateUserRules with rule fields, then adds a CreateUserRuleLicenses table that lists
 * offer IDs for each rule.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{

    [Migration(4565, "#13569: Expand User Creation Rules to Support Additional User Fields")]
    public class Migration4565 : Migration
    {

        /// <summary>
        /// The license table's foreign key references CreateUserRules.Id, so that table must exist
        /// before this migration runs.
        /// </summary>
        public override void Up()
        {

            // Only the IsVip column is checked. If it exists, none of the other columns in that
            // block are added. The bit columns are NOT NULL with a default of 0, so existing rules
            // get 0, while the int columns are nullable and stay NULL. The second block checks
            // information_schema.columns by table name, which finds rows only when the table
            // exists. The RuleId index and ON DELETE CASCADE mean that deleting a rule removes its
            // license rows.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRules' AND COLUMN_NAME='IsVip')
BEGIN
	ALTER TABLE [dbo].[CreateUserRules] ADD IsVip bit NOT NULL DEFAULT 0;
	ALTER TABLE [dbo].[CreateUserRules] ADD SendPasswordRequestToEmail bit NOT NULL DEFAULT 0;
	ALTER TABLE [dbo].[CreateUserRules] ADD SendPasswordRequestToMobile bit NOT NULL DEFAULT 0;
	ALTER TABLE [dbo].[CreateUserRules] ADD PasswordNeverExpired bit NOT NULL DEFAULT 0;
	ALTER TABLE [dbo].[CreateUserRules] ADD UserMustChangePassword bit NOT NULL DEFAULT 0;
	ALTER TABLE [dbo].[CreateUserRules] ADD SavePassword bit NOT NULL DEFAULT 0;
	ALTER TABLE [dbo].[CreateUserRules] ADD ExcludeFromInactivityReport bit NOT NULL DEFAULT 0;
	ALTER TABLE [dbo].[CreateUserRules] ADD ExcludeFromMailchimpSyncing bit NOT NULL DEFAULT 0;
	ALTER TABLE [dbo].[CreateUserRules] ADD NewAzureAdUser bit NOT NULL DEFAULT 0;
	ALTER TABLE [dbo].[CreateUserRules] ADD ExcludeFromMfaCompliance bit NOT NULL DEFAULT 0;
	ALTER TABLE [dbo].[CreateUserRules] ADD ExcludeFromMailboxLogonBlocking bit NOT NULL DEFAULT 0;
	ALTER TABLE [dbo].[CreateUserRules] ADD MailboxType int NULL;
	ALTER TABLE [dbo].[CreateUserRules] ADD DeclaimerId int NULL;
	ALTER TABLE [dbo].[CreateUserRules] ADD EmailSignatureId int NULL;
	ALTER TABLE [dbo].[CreateUserRules] ADD ReplySignatureId int NULL;
	ALTER TABLE [dbo].[CreateUserRules] ADD BlockLocalSignatures bit NOT NULL DEFAULT 0;
	ALTER TABLE [dbo].[CreateUserRules] ADD DeviceProfileOverride int NULL;
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRuleLicenses')
BEGIN
CREATE TABLE CreateUserRuleLicenses (
		Id int IDENTITY PRIMARY KEY,
        RuleId int NOT NULL,
		OfferId NVARCHAR(200)
    );
CREATE INDEX IX_CreateUserRuleLicenses_RuleId on CreateUserRuleLicenses (RuleId);

ALTER TABLE [dbo].[CreateUserRuleLicenses] WITH CHECK ADD  CONSTRAINT [FK_CreateUserRuleLicenses_CreateUserRules] FOREIGN KEY([RuleId])
		REFERENCES [dbo].[CreateUserRules] ([Id])
		ON DELETE CASCADE;

END
GO
        ");

        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
