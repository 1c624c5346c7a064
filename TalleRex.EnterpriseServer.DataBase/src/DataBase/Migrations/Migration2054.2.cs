/*
 * Redefines DeleteOrganizationLocation so that Device rows drop their OrganizationLocationId
 * before the location row is deleted. It then clears Device references that already point to no
 * location.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2054, "Fix Personal Folder problem")]
    public class Migration2054 : Migration
    {
        public override void Up()
        {

            // GO ends the procedure body, so the final UPDATE runs once during the migration and
            // is not part of the procedure.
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
            throw new NotSupportedException();
        }
    }
}
