/*
 * Relabels the quota named EmailSecurity.DailyJournalEmails as 'Email Protection Reports' with one
 * SQL update.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3126, "#3435: Protection Report - re-enable issue")]
    public class Migration3126 : Migration
    {
        public override void Up()
        {
            Execute.Sql("UPDATE Quotas SET QuotaDescription='Email Protection Reports' where QuotaName='EmailSecurity.DailyJournalEmails'");
        }
        /// <summary>
        /// Down is empty, so a rollback keeps the new description.
        /// </summary>
        public override void Down()
        {
        }
    }
}
