/*
 * Sets QuotaDescription to a generic Unix label on eighteen Quotas rows, matched by QuotaName: six
 * suffixes under each of three name prefixes. No other column changes.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator runs this after 2051 and only when version 2052 is not yet recorded in its
    /// version table.
    /// </summary>
    [Migration(2052, "Change descriptions for Unix database in Quotas table")]
    public class Migration2052 : Migration
    {
        public override void Up()
        {
            // The plain UPDATEs run one after another in a single batch. A QuotaName with no row
            // updates nothing and raises no error, so databases lacking some of these quotas still
            // migrate. Rerunning writes the same values. Each suffix maps to one description under
            // every prefix: for example, all three .Backup rows become 'Unix Database Backups' and
            // all three .Truncate rows become 'Unix Database Truncate'.
            Execute.Sql(@"UPDATE [Quotas] SET QuotaDescription='Unix Databases' WHERE QuotaName = 'MySQL4Unix.Databases'
            UPDATE [Quotas] SET QuotaDescription='Unix Users' WHERE QuotaName = 'MySQL4Unix.Users'
            UPDATE [Quotas] SET QuotaDescription='Unix Database Backups' WHERE QuotaName = 'MySQL4Unix.Backup'
            UPDATE [Quotas] SET QuotaDescription='Unix Databases' WHERE QuotaName = 'MySQL5Unix.Databases'
            UPDATE [Quotas] SET QuotaDescription='Unix Users' WHERE QuotaName = 'MySQL5Unix.Users'
            UPDATE [Quotas] SET QuotaDescription='Unix Database Backups' WHERE QuotaName = 'MySQL5Unix.Backup'
            UPDATE [Quotas] SET QuotaDescription='Unix Max Database Size' WHERE QuotaName = 'MySQL4Unix.MaxDatabaseSize'
            UPDATE [Quotas] SET QuotaDescription='Unix Database Restores' WHERE QuotaName = 'MySQL4Unix.Restore'
            UPDATE [Quotas] SET QuotaDescription='Unix Database Truncate' WHERE QuotaName = 'MySQL4Unix.Truncate'
            UPDATE [Quotas] SET QuotaDescription='Unix Max Database Size' WHERE QuotaName = 'MySQL5Unix.MaxDatabaseSize'
            UPDATE [Quotas] SET QuotaDescription='Unix Database Restores' WHERE QuotaName = 'MySQL5Unix.Restore'
            UPDATE [Quotas] SET QuotaDescription='Unix Database Truncate' WHERE QuotaName = 'MySQL5Unix.Truncate'
            UPDATE [Quotas] SET QuotaDescription='Unix Databases' WHERE QuotaName = 'MySQL8Unix.Databases'
            UPDATE [Quotas] SET QuotaDescription='Unix Users' WHERE QuotaName = 'MySQL8Unix.Users'
            UPDATE [Quotas] SET QuotaDescription='Unix Database Backups' WHERE QuotaName = 'MySQL8Unix.Backup'
            UPDATE [Quotas] SET QuotaDescription='Unix Max Database Size' WHERE QuotaName = 'MySQL8Unix.MaxDatabaseSize'
            UPDATE [Quotas] SET QuotaDescription='Unix Database Restores' WHERE QuotaName = 'MySQL8Unix.Restore'
            UPDATE [Quotas] SET QuotaDescription='Unix Database Truncate' WHERE QuotaName = 'MySQL8Unix.Truncate'
            ");
        }

        public override void Down()
        {
        }
    }
}
