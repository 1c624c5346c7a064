/*
 * Drops the UpdateDeviceOrganizationLocationId stored procedure when it exists and otherwise
 * leaves the database as it is.
 */
using System;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    using FluentMigrator;
    
    /// <summary>
    /// Version 2201 makes this step run after migration 2200.
    /// </summary>
    [Migration(2201, "#1549: Remove UpdateDeviceOrganizationLocationId procedure")]
    public class Migration2201 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'UpdateDeviceOrganizationLocationId')
DROP PROCEDURE UpdateDeviceOrganizationLocationId
GO");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
