/*
 * Adds a primary key on the ID column of AssetManagerAssetPredecessorProperties, only when the
 * information schema lists no primary key constraint for that table, so running the script again
 * changes nothing.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4117, "AssetManagerAssetPredecessorProperties fix")]
    public class Migration4117 : Migration
    {
        private const string Sql = @"if not exists (SELECT *  
FROM information_schema.table_constraints  
WHERE constraint_type = 'PRIMARY KEY'   
AND table_name = 'AssetManagerAssetPredecessorProperties')
begin
ALTER TABLE AssetManagerAssetPredecessorProperties ADD primary key (ID)
end
";
        public override void Up()
        {
            this.Execute.Sql(Sql);
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
