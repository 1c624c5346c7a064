/*
 * Adds IsScheduler and Source to ObjectAuditLog when they are missing. IsScheduler is NOT NULL
 * with default 0, so existing rows read 0; Source is nullable and stays NULL for existing rows.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3249, "#5210: Org Users - Audit changes")]
    public class Migration3249 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'ObjectAuditLog' AND COLUMN_NAME='IsScheduler')
BEGIN
	ALTER TABLE ObjectAuditLog ADD [IsScheduler] bit NOT NULL DEFAULT (0);
END
GO
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'ObjectAuditLog' AND COLUMN_NAME='Source')
BEGIN
	ALTER TABLE ObjectAuditLog ADD [Source] nvarchar(50) NULL;
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
