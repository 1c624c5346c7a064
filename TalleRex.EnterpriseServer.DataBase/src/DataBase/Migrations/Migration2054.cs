/*
 * Redefines DeleteOrganizationLocation so it clears Device references to a location before
 * deleting that location. It then nulls any Device location IDs that already point at no existing
 * location.
 */
using System;
using Migration = FluentMigrator.Migration;
namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[FluentMigrator.Migration(2054L, "Fix Personal Folder problem")]
public class Migration2054 : Migration
{
    public override void Up()
    {
        Execute.Sql(@"ALTER PROCEDURE [dbo].[DeleteOrganizationLocation]
(
	@ID int
)
AS
UPDATE Device SET OrganizationLocationId = NULL WHERE OrganizationLocationId=@ID;
DELETE FROM OrganizationLocations WHERE ID = @ID;

RETURN
GO
UPDATE Device SET OrganizationLocationId = NULL WHERE OrganizationLocationId IS NOT NULL AND OrganizationLocationId NOT IN (SELECT ID FROM OrganizationLocations);
GO");
    }

    public override void Down()
    {
        // Rollback is not supported.
        throw new NotImplementedException();
    }
}
