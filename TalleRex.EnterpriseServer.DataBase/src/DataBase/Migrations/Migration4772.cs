/*
 * Redefines the stored procedure that lists every organization service item with its mailbox plan,
 * user plan and organization IDs, so it selects SkypeForBusinessUserPlanID.
 */
using TalleRex.EnterpriseServer.DataBase.Migrations;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[FluentMigrator.Migration(4772, "Fix GetAllExchangeOrganizations referencing renamed LyncUserPlanID column")]
public class Migration4772 : FluentMigrator.Migration
{
	public override void Up()
	{
		// ExchangeOrganizations.LyncUserPlanID was renamed to SkypeForBusinessUserPlanID,
		// but GetAllExchangeOrganizations still referenced the old column name.
		base.Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetAllExchangeOrganizations]
AS
BEGIN
DECLARE @typeId AS INT
SELECT @typeId = ItemTypeID FROM ServiceItemTypes WHERE DisplayName = 'Organization'

SELECT
	E.ItemID,
	E.ExchangeMailboxPlanID,
	E.SkypeForBusinessUserPlanID,
	E.OrganizationID,
	S.ItemName AS OrganizationName
FROM ExchangeOrganizations E
INNER JOIN ServiceItems S ON E.ItemID = S.ItemID
WHERE S.ItemTypeID = @typeId
END
GO
");
	}

	public override void Down()
	{

	}
}
