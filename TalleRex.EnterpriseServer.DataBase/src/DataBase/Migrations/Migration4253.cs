/*
 * Up adds a nullable LocationCode column to OrganizationLocations when it is missing, and drops
 * the UpdateOrganizationLocation and AddOrganizationLocation procedures. Down recreates both
 * procedures in a form that never touches LocationCode, and leaves the column in place.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4253, "#11929: Location code")]
	public class Migration4253 : FluentMigrator.Migration
    {
		public override void Up()
        {
            // The column check keeps the ALTER from failing when LocationCode already exists; the
            // two DROP statements have no such guard and need both procedures to exist.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'OrganizationLocations' AND COLUMN_NAME='LocationCode')
BEGIN
	ALTER TABLE OrganizationLocations ADD LocationCode nvarchar(300) NULL
END
GO

DROP PROCEDURE [dbo].[UpdateOrganizationLocation]
GO

DROP PROCEDURE [dbo].[AddOrganizationLocation]
GO
");
		}

		public override void Down()
        {
			// AddOrganizationLocation hands back the new row's identity through its @ID output
			// parameter, read with SCOPE_IDENTITY right after the insert.
			Execute.Sql(@"
CREATE PROCEDURE [dbo].[UpdateOrganizationLocation] 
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
GO

CREATE PROCEDURE [dbo].[AddOrganizationLocation] 
(
	@ID int OUTPUT,
	@ItemID int,
	@LocationName	nvarchar(300),
	@LocationID		nvarchar(300),
	@ManagerAccountID int,
	@ExcludeFromManagerRequirement bit,
	@UpdateAddressOfAllAssociatedLocationUsers bit
)
AS
BEGIN
	INSERT INTO OrganizationLocations
	(
		ItemID,
		LocationName,
		LocationId,
		ManagerAccountId,
		ExcludeFromManagerRequirement,
		UpdateAddressOfAllAssociatedLocationUsers
	)
	VALUES
	(
		@ItemID,
		@LocationName,
		@LocationID,
		@ManagerAccountID,
		@ExcludeFromManagerRequirement,
		@UpdateAddressOfAllAssociatedLocationUsers
	)
	SET @ID = SCOPE_IDENTITY()

	RETURN
END
GO
");
		}
    }
}
