/*
 * Adds the ExchangeSE provider row to the Providers table, but only when no row with that
 * ProviderName exists, so running Up again inserts nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4582, "Support for Exchange Server Subscription Edition (SE)")]
	public class Migration4582 : Migration
	{
		public override void Up()
		{
			// The existence check looks at ProviderName only, while ProviderID 94 and GroupID 12
			// are written as explicit values.
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[Providers] WHERE [ProviderName] = 'ExchangeSE')
BEGIN
INSERT [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl]) 
VALUES (94, 12, N'ExchangeSE', N'Hosted Microsoft Exchange Server Subscription Edition', N'TalleRex.Providers.HostedSolution.ExchangeSE, TalleRex.Providers.HostedSolution.ExchangeSE', N'Exchange')
END
GO
");
		}

		public override void Down()
		{
		}
	}
}
