/*
 * Rebuilds PackageServicesView, which pairs each package that has a server with every service on
 * that server, drawn from both Services and VirtualServices.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2190, "virtual network - import")]
    public class Migration2190 : Migration
    {
        public override void Up()
        {
            // UNION removes duplicate pairs, and packages with a NULL ServerID are left out.
            Execute.Sql(@"
IF  EXISTS(select * FROM sys.views where name = 'PackageServicesView')
	DROP VIEW PackageServicesView;
GO

CREATE VIEW PackageServicesView
AS
SELECT p.PackageID, s.ServiceID 
FROM Packages p
JOIN Services s ON s.ServerID = p.ServerID
WHERE p.ServerID IS NOT NULL
UNION SELECT p.PackageID, vs.ServiceID 
FROM Packages p
JOIN VirtualServices vs ON vs.ServerID = p.ServerID
WHERE p.ServerID IS NOT NULL
GO
");

        }
        public override void Down()
        {
        }
    }
}
