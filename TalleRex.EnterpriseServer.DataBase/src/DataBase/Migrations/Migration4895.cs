/*
 * Changes the data type id 'Int' to 'Integer' on every scheduler task parameter that uses it. A
 * rerun changes nothing, and Down leaves the values as they are.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4895, "#12781: Normalize ScheduleTaskParameters.DataTypeID from 'Int' to 'Integer'")]
    public class Migration4895 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
                UPDATE [dbo].[ScheduleTaskParameters]
                SET [DataTypeID] = 'Integer'
                WHERE [DataTypeID] = 'Int';
            ");
        }

        public override void Down()
        {
        }
    }
}
