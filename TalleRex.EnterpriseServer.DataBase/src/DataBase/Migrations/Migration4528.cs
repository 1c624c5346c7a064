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
        /// The new column is NOT NULL with a default of 0, which the rules already in
        /// CreateUserRules take, so adding it succeeds when the table has rows.
        /// </summary>
        public override void Up()
        {
            // Add reference to Organisation Item
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'CreateUserRules' AND COLUMN_NAME='OrgItemId')
BEGIN
	ALTER TABLE [dbo].[CreateUserRules] ADD OrgItemId int NOT NULL DEFAULT 0;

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
