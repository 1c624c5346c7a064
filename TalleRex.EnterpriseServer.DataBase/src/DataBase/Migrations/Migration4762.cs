using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Placeholder for a migration version whose original migration was reverted.
    /// </summary>
    [Migration(4762, "Placeholder: original migration reverted")]
    public class Migration4762 : Migration
    {
        /// <summary>
        /// Up and Down do nothing; the class only keeps version 4762 occupied so the runner records
        /// it as applied.
        /// </summary>
        public override void Up()
        {
        }

        public override void Down()
        {
        }
    }
}
