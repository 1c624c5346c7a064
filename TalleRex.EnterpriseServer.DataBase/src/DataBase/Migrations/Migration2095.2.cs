/*
 * Adds the ExcludeFromMailchimpSync bit column to ExchangeAccounts only when information_schema
 * shows it is missing. NOT NULL with DEFAULT 0 fills existing rows with 0.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2095, "Exclude users from mailchimp sync")]
    public class Migration2095 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns  
 WHERE TABLE_NAME = 'ExchangeAccounts' AND COLUMN_NAME='ExcludeFromMailchimpSync')
	ALTER TABLE ExchangeAccounts ADD ExcludeFromMailchimpSync bit NOT NULL DEFAULT 0
GO
");
        }

        public override void Down()
        {
        }
    }
}
