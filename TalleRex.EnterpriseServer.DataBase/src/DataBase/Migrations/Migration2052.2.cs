/*
 * Sets new display descriptions on existing Quotas rows for the MySQL4Unix, MySQL5Unix and
 * MySQL8Unix quota families, matching each row by its QuotaName. Up runs one batch of UPDATE
 * statements, and Down refuses to reverse it.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in order of this version number, so 2052 runs after 2051
    /// and before 2053; the text is only a description.
    /// </summary>
    [Migration(2052, "Change descriptions for Unix database in Quotas table")]
    public class Migration2052 : Migration
    {
        public override void Up()
        {
             
            // Each statement changes only rows whose QuotaName matches exactly. A missing name
            // updates zero rows and raises no error, and the constant values make a rerun
            // harmless. The three MySQL variants get the same text: MySQL4Unix.Users and
            // MySQL8Unix.Users both become 'Unix Users'.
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
            // The previous descriptions are not stored anywhere, so a rollback past this version
            // stops here with NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
