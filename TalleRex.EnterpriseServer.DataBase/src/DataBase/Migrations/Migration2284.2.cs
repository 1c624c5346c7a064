/*
 * Creates the OrganizationUserProperties table, keyed by an identity Id, with an index on
 * AccountId, but only when no table of that name exists.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2284, "New Table OrganizationUserProperties (#2123)")]
    public class Migration2284 : Migration
    {
        public override void Up()
        {
            // ON DELETE CASCADE removes an account's property rows when its ExchangeAccounts row
            // is deleted.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'OrganizationUserProperties')
BEGIN
	CREATE TABLE [dbo].[OrganizationUserProperties](
		Id [int] IDENTITY(1, 1) NOT NULL PRIMARY KEY,
		[AccountId] [int] NOT NULL,
		[Property] [int] NOT NULL,
		[Type] [int] NOT NULL,
		[ValueEncrypted] [nvarchar](max) NOT NULL,
		CONSTRAINT FK_ExchangeAccounts_AccountId FOREIGN KEY (AccountId) REFERENCES ExchangeAccounts (AccountId) ON DELETE CASCADE
	)

	CREATE INDEX IX_OrganizationUserProperties_AccountId ON OrganizationUserProperties(AccountId)
END
GO
");
        }

        /// <summary>
        /// Rollback always throws.
        /// </summary>
        public override void Down()
        {
			throw new NotSupportedException();
        }
	}
}
