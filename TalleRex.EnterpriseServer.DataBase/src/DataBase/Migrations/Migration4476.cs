/*
 * Drops the table created by migration 4475, recreates it under the name UserVerifications with an
 * extra Method column, and adds a nullable NotificationEmail column to AccessTokens.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4476, "#13229 End User Identity Verification via Push Notification or Secure Link")]
    public class Migration4476 : Migration
    {
        public override void Up()
        {
            // Rows in the old table are discarded, not copied over. Method is NOT NULL with
            // default 1, so inserts that leave it out store 1. Each of the three steps has its own
            // existence check and GO batch, so a rerun skips what is already done.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'AuthenticatorUserVerifications')
BEGIN
	DROP TABLE AuthenticatorUserVerifications;
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'UserVerifications')
BEGIN
CREATE TABLE UserVerifications (
		Id int IDENTITY PRIMARY KEY,
        AccountId INT NOT NULL,
        VerificationTime DATETIMEOFFSET NOT NULL,
        Status int NOT NULL,
		Method int NOT NULL DEFAULT 1
    );

CREATE INDEX UserVerifications_IX on UserVerifications (AccountId, VerificationTime);

ALTER TABLE [dbo].[UserVerifications] WITH CHECK ADD  CONSTRAINT [FK_UserVerifications_ExchangeAccounts] FOREIGN KEY([AccountId])
		REFERENCES [dbo].[ExchangeAccounts] ([AccountID])
		ON DELETE CASCADE;

END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'AccessTokens' and COLUMN_NAME = 'NotificationEmail')
BEGIN
	ALTER TABLE [dbo].[AccessTokens] ADD NotificationEmail nvarchar(300) NULL;
END
GO
        ");
        }

        public override void Down()
        {
        }
    }
}
