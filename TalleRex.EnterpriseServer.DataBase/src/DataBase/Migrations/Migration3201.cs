/*
 * Creates an AuditLog index keyed on ItemID and SourceName that also carries SeverityID and
 * StartDate, the columns read by the latest-severity lookup in GetSchedulesPaged. Nothing is
 * created if an index with that name already exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3201, "Fix severity scheduled tasks bug")]
public class Migration3201 : Migration
{
	public override void Up()
	{
		base.Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_AuditLog_ScheduledTaskSeverity')
BEGIN
	CREATE NONCLUSTERED INDEX IX_AuditLog_ScheduledTaskSeverity
	ON [dbo].[AuditLog] ([ItemID],[SourceName])
	INCLUDE ([SeverityID],[StartDate])
END
");
	}

    public override void Down()
    {
    }
}
