/*
 * Creates OrganizationUserProperties, keyed by an identity Id. Each row holds an ExchangeAccounts
 * AccountId, an int Property, an int Type and ValueEncrypted text.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(2284, "New Table OrganizationUserProperties (#2123)")]
public class Migration2284 : Migration
{
    public override void Up()
    {
        // The whole block is skipped if a table of that name exists in any schema. ON DELETE
        // CASCADE removes an account's rows along with the account.
        Execute.Sql("""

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

        """);
    }

    public override void Down()
    {
    }
}
