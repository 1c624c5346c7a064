/*
 * Removes duplicate VirtualGroups rows for the 'VPS' resource group and keeps the lowest
 * VirtualGroupId for each server.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2100, "#1079 HyperV: virtual server - duplicates")]
    public class Migration2100 : Migration
    {
        public override void Up()
        {
            // Example: server 4 with rows 12 and 17 keeps 12 and loses 17.
            Execute.Sql(@"
DELETE FROM VirtualGroups WHERE GroupID = (SELECT GroupID FROM ResourceGroups WHERE GroupName='VPS')
AND VirtualGroupID NOT IN
	(SELECT Min(VirtualGroupId) Id
	FROM VirtualGroups
	WHERE GroupID = (SELECT GroupID FROM ResourceGroups WHERE GroupName='VPS')
	GROUP BY ServerId, GroupId)");
        }

        public override void Down()
        {
        }
    }
}
