/*
 * Points ItemTypeIDs 398 and 399 in ServiceItemTypes from the SqlDatabaseUnix and SqlUserUnix type
 * names to SqlDatabase and SqlUser, and Down points them back. In both directions a row changes
 * only while it still holds the name being replaced.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4855, "#15320: Fix MySQL (Linux) databases/users unreachable by type-based lookups - correct ServiceItemTypes.TypeName for ItemTypeIDs 398/399 from SqlDatabaseUnix/SqlUserUnix to SqlDatabase/SqlUser")]
    public class Migration4855 : Migration
    {
        public override void Up()
        {
            // A row with any other TypeName is left alone, and a second run updates nothing.
            Execute.Sql(@"
UPDATE [dbo].[ServiceItemTypes]
SET    [TypeName] = N'TalleRex.Providers.Base.Database.SqlDatabase, TalleRex.Providers.Base'
WHERE  [ItemTypeID] = 398
  AND  [TypeName]   = N'TalleRex.Providers.Base.Database.SqlDatabaseUnix, TalleRex.Providers.Base';

UPDATE [dbo].[ServiceItemTypes]
SET    [TypeName] = N'TalleRex.Providers.Base.Database.SqlUser, TalleRex.Providers.Base'
WHERE  [ItemTypeID] = 399
  AND  [TypeName]   = N'TalleRex.Providers.Base.Database.SqlUserUnix, TalleRex.Providers.Base';
");
        }

        /// <summary>
        /// Mirrors Up with swapped names and filters, so after the first rollback a repeated Down
        /// changes no rows.
        /// </summary>
        public override void Down()
        {
            Execute.Sql(@"
UPDATE [dbo].[ServiceItemTypes]
SET    [TypeName] = N'TalleRex.Providers.Base.Database.SqlDatabaseUnix, TalleRex.Providers.Base'
WHERE  [ItemTypeID] = 398
  AND  [TypeName]   = N'TalleRex.Providers.Base.Database.SqlDatabase, TalleRex.Providers.Base';

UPDATE [dbo].[ServiceItemTypes]
SET    [TypeName] = N'TalleRex.Providers.Base.Database.SqlUserUnix, TalleRex.Providers.Base'
WHERE  [ItemTypeID] = 399
  AND  [TypeName]   = N'TalleRex.Providers.Base.Database.SqlUser, TalleRex.Providers.Base';
");
        }
    }
}
