/*
 * Adds a per-tenant table of opportunity records and a Boolean switch for the storage monitor
 * scheduled task that turns creating them on. Each step first checks whether its object already
 * exists, so running Up against a database that already has the table, index or parameter leaves
 * them unchanged.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(5004, "#16742 SharePoint Online Storage Monitor ConnectWise Opportunities")]
public class Migration5004 : Migration
{
	public override void Up()
	{
		if (!Schema.Table("SharePointOnlineStorageOpportunities").Exists())
		{
			// OrgItemIds and OrganizationNames are unbounded strings, so one row can hold values
			// for several organizations. IsEpisodeEnded defaults to false for new rows.
			Create.Table("SharePointOnlineStorageOpportunities")
				.WithColumn("Id").AsInt32().PrimaryKey().Identity()
				.WithColumn("TenantId").AsGuid().NotNullable()
				.WithColumn("OrgItemIds").AsString(int.MaxValue).NotNullable()
				.WithColumn("OrganizationNames").AsString(int.MaxValue).NotNullable()
				.WithColumn("OpportunityId").AsInt32().NotNullable()
				.WithColumn("CreatedDate").AsDateTime().NotNullable()
				.WithColumn("IsEpisodeEnded").AsBoolean().NotNullable().WithDefaultValue(false);
		}

		// The index is created only if sys.indexes has no entry with that name. The switch is
		// inserted with default 'false' at order 4, so the feature stays off until someone sets
		// it.
		Execute.Sql("""

IF NOT EXISTS (SELECT NULL FROM sys.indexes WHERE [object_id] = OBJECT_ID(N'[dbo].[SharePointOnlineStorageOpportunities]') AND [name] = N'IX_SharePointOnlineStorageOpportunities_TenantId')
    CREATE INDEX [IX_SharePointOnlineStorageOpportunities_TenantId]
        ON [dbo].[SharePointOnlineStorageOpportunities] ([TenantId])

IF NOT EXISTS (SELECT * FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_SHAREPOINT_ONLINE_STORAGE_MONITOR' AND ParameterID = 'ENABLE_CREATING_CONNECTWISE_OPPORTUNITIES')
    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_SHAREPOINT_ONLINE_STORAGE_MONITOR', 'ENABLE_CREATING_CONNECTWISE_OPPORTUNITIES', 'Boolean', 'false', 4)

""");
	}

	public override void Down() => throw new System.NotSupportedException();
}
