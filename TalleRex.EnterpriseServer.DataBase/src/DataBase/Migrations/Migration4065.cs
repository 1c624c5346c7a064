/*
 * Copies each top-level WinAgentSettings row (ItemId NULL, Type not 99) as a child row for every
 * item that has an undeleted device and a ServiceItems row.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4065, "#11272: [Devices -> Device Settings] Missing Default Device Settings for New Customers")]
    public class Migration4065 : Migration
    {
        public override void Up()
        {
            // ON 1=1 pairs every parent with every item. For example, 3 parents and 2 items give 6
            // pairs. The LEFT JOIN with settings.Id IS NULL keeps only pairs that lack a child, so
            // a rerun adds nothing.
            Execute.Sql(@"
INSERT INTO WinAgentSettings (Name, ItemId, ParentId, Type)
SELECT  parents.Name, items.ItemID, parents.Id, parents.Type
FROM (SELECT Id, Name, Type FROM WinAgentSettings WHERE ItemId IS NULL AND Type <> 99) parents
JOIN (SELECT DISTINCT ItemId FROM Device WHERE Deleted=0) items ON 1=1
JOIN ServiceItems si ON si.ItemID = items.ItemID
LEFT JOIN WinAgentSettings settings  ON settings.ItemId = items.ItemID AND settings.ParentId = parents.Id
WHERE settings.Id IS NULL
GO
          ");
        }

        public override void Down()
        {
        }
    }
}
