/*
 * Points the provider row with ID 101 at the IIs70 type in the IIs assembly.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(2025, "Fix IIS 7 bug")]
	public class Migration2025 : Migration
	{
		public override void Up()
		{
			Execute.Sql(@"UPDATE [dbo].[Providers] SET [ProviderType] = N'TalleRex.Providers.Web.IIs70, TalleRex.Providers.Web.IIs' WHERE [ProviderID] = 101");
		}

		public override void Down()
		{
			// Irreversible: rolling back past this version throws.
			throw new NotSupportedException();
		}
	}
}
