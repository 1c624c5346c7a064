/*
 * Creates a verification log table keyed by an identity; each row ties a status and a time to an
 * account in ExchangeAccounts and is deleted along with that account.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4475, "#13229 End User Identity Verification via Push Notification or Secure Link")]
    public class Migration4475 : Migration
    {
        public override void Up()
        {
            // The guard looks the name up in information_schema.columns, which lists the columns
            // of any existing table, so creation is skipped when the table already exists. The
            // index orders entries by account, then by time.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'AuthenticatorUserVerifications')
BEGIN
CREATE TABLE AuthenticatorUserVerifications (
		Id int IDENTITY PRIMARY KEY,
        AccountId INT NOT NULL,
        VerificationTime DATETIMEOFFSET NOT NULL,
        Status int NOT NULL,
    );

CREATE INDEX AuthenticatorUserVerifications_IX on AuthenticatorUserVerifications (AccountId, VerificationTime);

ALTER TABLE [dbo].[AuthenticatorUserVerifications] WITH CHECK ADD  CONSTRAINT [FK_AuthenticatorUserVerifications_ExchangeAccounts] FOREIGN KEY([AccountId])
		REFERENCES [dbo].[ExchangeAccounts] ([AccountID])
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
