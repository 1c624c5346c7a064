/*
 * Creates the dbo.VerifiedIdCredentials table, in which each row ties a credential status, request
 * and callback fields, an optional PIN and issue and modify timestamps to one ExchangeAccounts row
 * through AccountId.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4817, "#13268. Verified ID: per-user credential issuance tracking table")]
    public class Migration4817: Migration
    {
        public override void Up()
        {
			// The whole script sits inside one IF NOT EXISTS block, so on a database that already
			// has the table nothing runs, including the foreign key and indexes. Deleting an
			// account cascades to its rows, and the AccountId and CallbackState indexes serve
			// lookups by either column.
			Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'VerifiedIdCredentials')
BEGIN
	CREATE TABLE [dbo].[VerifiedIdCredentials](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[AccountId] [int] NOT NULL,
		[CredentialStatus] [int] NOT NULL,
		[RequestId] [nvarchar](255) NULL,
		[CallbackState] [nvarchar](255) NULL,
		[CallbackApiKey] [nvarchar](255) NULL,
		[PinCode] [nvarchar](50) NULL,
		[IssuedOn] [datetimeoffset](7) NOT NULL,
		[ModifiedOn] [datetimeoffset](7) NULL,
	 CONSTRAINT [PK_VerifiedIdCredentials] PRIMARY KEY CLUSTERED
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[VerifiedIdCredentials]  WITH CHECK ADD  CONSTRAINT [FK_VerifiedIdCredentials_ExchangeAccounts] FOREIGN KEY([AccountId])
	REFERENCES [dbo].[ExchangeAccounts] ([AccountID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[VerifiedIdCredentials] CHECK CONSTRAINT [FK_VerifiedIdCredentials_ExchangeAccounts]

	CREATE INDEX [VerifiedIdCredentials_AccountId_IX] ON [dbo].[VerifiedIdCredentials] ([AccountId])

	CREATE INDEX [VerifiedIdCredentials_CallbackState_IX] ON [dbo].[VerifiedIdCredentials] ([CallbackState])
END
GO
");
		}

        public override void Down()
        {
        }
    }
}
