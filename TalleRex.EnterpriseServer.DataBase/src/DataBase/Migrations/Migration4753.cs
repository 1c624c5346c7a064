using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    // # 2/21/26 - This migration was reverted as it is no longer needed. However, Fluent Migrator still tries to run it, so we have left it here as a no-op.
    [Migration(4753, "Placeholder: original migration reverted")]
    public class Migration4753 : Migration
    {
        /// <summary>
        /// Up does nothing, but the migration must stay registered under number 4753 because the
        /// runner still expects it in the version sequence.
        /// </summary>
        public override void Up()
        {
        }

        /// <summary>
        /// Nothing to reverse, because Up makes no changes.
        /// </summary>
        public override void Down()
        {
        }
    }
}
