/*
 * Adds a per-tenant ticket table and three more parameters for the storage monitor scheduled task,
 * following the same pattern as the opportunity table in Migration5004. The table is created only
 * when it is absent, and each index or parameter insert is wrapped in an IF NOT EXISTS test, so a
 * repeated run adds nothing twice.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(5005, "#16743 SharePoint Online Storage Monitor ConnectWise Tickets")]
public class Migration5005 : Migration
{
	public override void Up()
	{
		if (!Schema.Table("SharePointOnlineStorageTickets").Exists())
		{
			// ResolvedDate is the only nullable column, so rows can be inserted without it.
			// IsTicketClosed defaults to false, and PackageId is stored next to the tenant and the
			// ticket ID.
			Create.Table("SharePointOnlineStorageTickets")
				.WithColumn("Id").AsInt32().PrimaryKey().Identity()
				.WithColumn("TenantId").AsGuid().NotNullable()
				.WithColumn("OrgItemIds").AsString(int.MaxValue).NotNullable()
				.WithColumn("OrganizationNames").AsString(int.MaxValue).NotNullable()
				.WithColumn("PackageId").AsInt32().NotNullable()
				.WithColumn("TicketId").AsInt32().NotNullable()
				.WithColumn("CreatedDate").AsDateTime().NotNullable()
				.WithColumn("ResolvedDate").AsDateTime().Nullable()
				.WithColumn("IsTicketClosed").AsBoolean().NotNullable().WithDefaultValue(false);
		}

		// Orders 5, 6 and 7 follow the 4 used for the opportunity switch, so these rows are listed
		// after it. Both Boolean switches default to 'false', and AUTO_CLOSE_THRESHOLD is an
		// Integer with default 90.
		Execute.Sql("""

IF NOT EXISTS (SELECT NULL FROM sys.indexes WHERE [object_id] = OBJECT_ID(N'[dbo].[SharePointOnlineStorageTickets]') AND [name] = N'IX_SharePointOnlineStorageTickets_TenantId')
    CREATE INDEX [IX_SharePointOnlineStorageTickets_TenantId]
        ON [dbo].[SharePointOnlineStorageTickets] ([TenantId])

IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_SHAREPOINT_ONLINE_STORAGE_MONITOR' AND ParameterID = 'ENABLE_CREATING_CONNECTWISE_TICKETS')
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_SHAREPOINT_ONLINE_STORAGE_MONITOR', 'ENABLE_CREATING_CONNECTWISE_TICKETS', 'Boolean', 'false', 5)

IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_SHAREPOINT_ONLINE_STORAGE_MONITOR' AND ParameterID = 'NOT_ESCALATE_AFTER_HOURS')
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_SHAREPOINT_ONLINE_STORAGE_MONITOR', 'NOT_ESCALATE_AFTER_HOURS', 'Boolean', 'false', 6)

IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_SHAREPOINT_ONLINE_STORAGE_MONITOR' AND ParameterID = 'AUTO_CLOSE_THRESHOLD')
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_SHAREPOINT_ONLINE_STORAGE_MONITOR', 'AUTO_CLOSE_THRESHOLD', 'Integer', '90', 7)

""");
	}

	/// <summary>
	/// Down always throws NotSupportedException, so this step cannot be rolled back through the
	/// migrator.
	/// </summary>
	public override void Down() => throw new System.NotSupportedException();
}
