/*
 * Sets ItemTypeID to 373 on the quota with QuotaID 1026. The update has no guard and changes
 * nothing if that row is absent.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3327, "#9023. resolve comment with MySql 8 Users quota")]
    public class Migration3327 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"UPDATE Quotas SET ItemTypeID = 373
						  WHERE QuotaID = 1026");
        }

        public override void Down()
        {
        }
    }
}
