/*
 * Sets ResourceValue to 4 on two Quotas rows. Each row is matched by both QuotaId and DataName, so
 * a row whose id and name disagree is left unchanged. Down throws.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations._2026
{
    [Migration(4705, "Add WinAgentSettingsKeyId FK to Applications table")]
    public class Migration4705 : Migration
    {
        public override void Up()
        {
            // Both columns must match: QuotaId 49 is updated only if its DataName is
            // Mail.MaxGroupMembers.
            Update.Table("Quotas")
                .Set(new { ResourceValue = 4 })
                .Where(new { QuotaId = 49, DataName = "Mail.MaxGroupMembers" });

            Update.Table("Quotas")
                .Set(new { ResourceValue = 4 })
                .Where(new { QuotaId = 50, DataName = "Mail.MaxListMembers" });
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
