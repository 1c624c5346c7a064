/*
 * Creates the Office365NewCommerceMigrations table, which pairs an offer ID with a new-commerce
 * offer ID. Creation is skipped when a table of that name already exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3206, "Add feature for matching Old and New Commerce o365 offers (#4533)")]
	public class Migration3206 : Migration
	{
		public override void Up()
		{
			// OfferId alone is the clustered primary key, so each offer can map to at most one
			// new-commerce offer.
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'Office365NewCommerceMigrations')
BEGIN
	CREATE TABLE [dbo].[Office365NewCommerceMigrations](
		[OfferId] [nvarchar](200) NOT NULL,
		[NewCommerceOfferId] [nvarchar](200) NOT NULL,
	
		CONSTRAINT [PK_Office365NewCommerceMigrations] PRIMARY KEY CLUSTERED 
		(
			[OfferId] ASC
		)
	)
END
GO
");
		}

		public override void Down()
		{
		}
	}
}
