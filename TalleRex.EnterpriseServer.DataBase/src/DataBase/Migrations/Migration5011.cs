/*
 * Sets UseLegacyServerByDefault to 1 only on the provider row whose ProviderID is 93 and whose
 * name also matches.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(5011, "#17496 Keep Exchange 2019 services on the legacy server by default")]
public class Migration5011 : Migration
{
	public override void Up()
	{
		Execute.Sql("UPDATE [dbo].[Providers] SET [UseLegacyServerByDefault] = 1 WHERE [ProviderID] = 93 AND [ProviderName] = N'Exchange2019';");
	}

	public override void Down() => throw new System.NotSupportedException();
}
