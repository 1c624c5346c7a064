/*
 * Removes all rows from SmileBackDataHistory in one unfiltered DELETE and leaves the table in
 * place; a rerun on the empty table deletes nothing and does not fail.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    using FluentMigrator;
    using TalleRex.EnterpriseServer.DataBase.Extensions;
    /// <summary>
    /// Cleans SmileBack cached data history
    /// </summary>
    [Migration(4499L, "[#12689] Delete whole SmileBack cached data")]
    
    public class Migration4499 : Migration
    {


        public override void Up()
        {
            Execute.Sql("DELETE FROM [dbo].[SmileBackDataHistory]");
        }


        public override void Down()
        {
        }


    }
}
