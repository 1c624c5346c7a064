using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Ties each user-creation rule to an organisation item, indexed for lookups by that item.
    /// </summary>
    [Migration(4528, "#13312: Active User Creation Rule Builder (Customer-Level Defaults)")]
    public class Migration4528 : Migration
    {
        /// <summary>
        /// The new column is NOT NULL and has no default. Adding it succeeds only while
        /// CreateUserRules has no rows.
        /// </summary>
        public override void Up()
        {
            // Add reference to Organisation Item
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRules' AND COLUMN_NAME='OrgItemId')
BEGIN
	ALTER TABLE [dbo].[CreateUserRules] ADD OrgItemId int NOT NULL;

	CREATE INDEX IX_CreateUserRules_OrgItemId on CreateUserRules (OrgItemId);
END
GO
");
        }

        /// <summary>
        /// No rollback is provided.
        /// </summary>
        public override void Down()
        {
        }
    }

    
}
