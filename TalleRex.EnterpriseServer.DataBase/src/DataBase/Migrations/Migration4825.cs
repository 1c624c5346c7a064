/*
 * Adds an AllowVerifiedId flag to AccessTokens and creates dbo.VerifiedIdPresentations, which
 * records per-account requests with callback fields, a status, an optional match confidence score
 * and timestamps.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4825, "#13273. Verified ID + Face Check: presentation-flow toggle and status tracking")]
	public class Migration4825 : Migration
	{
		public override void Up()
		{
			// Adding AllowVerifiedId as NOT NULL with the named default
			// DF_AccessTokens_AllowVerifiedId fills existing rows with 0. The table block follows
			// the VerifiedIdCredentials layout: it runs only when the table is absent, its rows
			// cascade away with their ExchangeAccounts row, and AccountId and CallbackState are
			// indexed.
			Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'AccessTokens' AND COLUMN_NAME = 'AllowVerifiedId')
BEGIN
	ALTER TABLE [dbo].[AccessTokens] ADD [AllowVerifiedId] [bit] NOT NULL CONSTRAINT [DF_AccessTokens_AllowVerifiedId] DEFAULT (0)
END
GO

IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'VerifiedIdPresentations')
BEGIN
	CREATE TABLE [dbo].[VerifiedIdPresentations](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[AccountId] [int] NOT NULL,
		[RequestId] [nvarchar](255) NULL,
		[CallbackState] [nvarchar](255) NULL,
		[CallbackApiKey] [nvarchar](255) NULL,
		[Status] [int] NOT NULL,
		[MatchConfidenceScore] [float] NULL,
		[CreatedOn] [datetimeoffset](7) NOT NULL,
		[ModifiedOn] [datetimeoffset](7) NULL,
	 CONSTRAINT [PK_VerifiedIdPresentations] PRIMARY KEY CLUSTERED
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]

	ALTER TABLE [dbo].[VerifiedIdPresentations]  WITH CHECK ADD  CONSTRAINT [FK_VerifiedIdPresentations_ExchangeAccounts] FOREIGN KEY([AccountId])
	REFERENCES [dbo].[ExchangeAccounts] ([AccountID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[VerifiedIdPresentations] CHECK CONSTRAINT [FK_VerifiedIdPresentations_ExchangeAccounts]

	CREATE INDEX [VerifiedIdPresentations_AccountId_IX] ON [dbo].[VerifiedIdPresentations] ([AccountId])

	CREATE INDEX [VerifiedIdPresentations_CallbackState_IX] ON [dbo].[VerifiedIdPresentations] ([CallbackState])
END
GO
");
		}

		/// <summary>
		/// Down runs no SQL, so the new column and table stay after migrating below this version.
		/// </summary>
		public override void Down()
		{
		}
	}
}
