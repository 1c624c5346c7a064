/*
 * Adds an AllowedHosts default service property with an empty value for providers 414 and 415, and
 * removes both rows on rollback.
 */
using TalleRex.EnterpriseServer.DataBase.Migrations;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[FluentMigrator.Migration(4770, "MySQL host restriction: add AllowedHosts service setting for ProviderIDs 414 (Windows) and 415 (Linux)")]
public class Migration4770 : FluentMigrator.Migration
{
	/// <summary>
	/// Each INSERT is skipped when that provider already has the property, so a rerun adds no
	/// duplicate and keeps any value already set.
	/// </summary>
	public override void Up()
	{
		base.Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 414 AND [PropertyName] = N'AllowedHosts')
    INSERT INTO [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (414, N'AllowedHosts', N'');

IF NOT EXISTS (SELECT 1 FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] = 415 AND [PropertyName] = N'AllowedHosts')
    INSERT INTO [dbo].[ServiceDefaultProperties] ([ProviderID], [PropertyName], [PropertyValue]) VALUES (415, N'AllowedHosts', N'');
");
	}

	/// <summary>
	/// Deletes both rows, whatever value they hold.
	/// </summary>
	public override void Down()
	{
		base.Execute.Sql(@"
DELETE FROM [dbo].[ServiceDefaultProperties] WHERE [ProviderID] IN (414, 415) AND [PropertyName] = N'AllowedHosts';
");
	}
}
