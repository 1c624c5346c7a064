/*
 * Redefines GetO365UserLicenses so that an AccountID of 0 returns every license row and any other
 * value returns only that account's rows, with a null IsExternal reported as 0 in both cases.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2173, "Update GetO365UserLicenses stored procedure")]
    public class Migration2173 : Migration
    {
        public override void Up()
        {
            // ALTER needs the procedure to exist already.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetO365UserLicenses]
(
	@AccountID INT
)
AS
if @AccountID = 0 
Begin
	SELECT
		ID ,
		OfferId ,
		ItemID,
		AccountID,
		SkuId,
		Name,
		isnull(IsExternal, 0) AS IsExternal
	FROM O365UserLicenses
End
		else
Begin
	SELECT
		ID ,
		OfferId ,
		ItemID,
		AccountID,
		SkuId,
		Name,
		isnull(IsExternal, 0) AS IsExternal
	FROM O365UserLicenses
	WHERE AccountID = @AccountID
end
GO
");
        }

        public override void Down()
        {
        }
    }
}
