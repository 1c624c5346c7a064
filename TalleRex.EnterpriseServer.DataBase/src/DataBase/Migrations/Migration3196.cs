/*
 * Redefines UpdateOrganizationLocation so that it overwrites a location's name, manager and two
 * flags, found by ID.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3196, "#4216 Location - comma in name")]
public class Migration3196 : Migration
{
	public override void Up()
	{
		// Only the row whose ID matches @ID is changed. An unknown ID updates nothing and raises
		// no error. The name parameter accepts up to 300 characters.
		base.Execute.Sql(@"
ALTER PROCEDURE [dbo].[UpdateOrganizationLocation] 
(
	@ID int,
	@LocationName nvarchar(300),
	@ManagerAccountID int,
	@ExcludeFromManagerRequirement bit,
	@UpdateAddressOfAllAssociatedLocationUsers bit
)
AS
BEGIN
	UPDATE OrganizationLocations SET
		LocationName = @LocationName,
		ManagerAccountId = @ManagerAccountID,
		ExcludeFromManagerRequirement = @ExcludeFromManagerRequirement,
		UpdateAddressOfAllAssociatedLocationUsers = @UpdateAddressOfAllAssociatedLocationUsers
	WHERE ID = @ID

	RETURN
END
");
	}

    public override void Down()
    {
    }
}
