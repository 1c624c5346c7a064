/*
 * Adds a nonclustered index on O365OfferPrice.OfferId, and skips creation when an index of that
 * name already exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3081, "Add index to O365OfferPrice")]
    public class Migration3081 : Migration
    {
        public override void Up()
        {
            // An existing index of that name is left as it is rather than rebuilt.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_O365OfferPrice_OfferId')
BEGIN
	CREATE NONCLUSTERED INDEX [IX_O365OfferPrice_OfferId] ON [dbo].[O365OfferPrice]
	(
		[OfferId] ASC
	)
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
