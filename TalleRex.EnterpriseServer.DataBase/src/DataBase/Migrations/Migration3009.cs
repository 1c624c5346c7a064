/*
 * Adds a resource group named EMS to O365ResourceGroups unless one with that name already exists,
 * so a rerun adds no duplicate.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3009, "#2289. Users Grid - New Users without EMS License filter. Add EMS Group")]
    public class Migration3009 : Migration
    {
        public override void Up()
        {
            // With no column list, the single value works only if the name is the only column the
            // table requires.
            Execute.Sql("IF NOT EXISTS (SELECT * FROM O365ResourceGroups WHERE [Name]='EMS')\r\nBEGIN\r\n\tINSERT INTO O365ResourceGroups\r\n\tVALUES('EMS')\r\nEND\r\nGO");
        }

        public override void Down()
        {
        }
    }
}
