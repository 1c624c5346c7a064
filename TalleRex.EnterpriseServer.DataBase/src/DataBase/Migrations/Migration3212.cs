/*
 * Moves services from the MSDNS provider to MSDNS.2012, then deletes the default properties and
 * provider row for MSDNS.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3212, "#4684: Server Core - remove converted providers from Legacy Server")]
	public class Migration3212 : Migration
	{
		public override void Up()
		{
			// Services are repointed before the provider row is deleted. If MSDNS is absent, each
			// subquery yields NULL, and every statement then matches no rows.
			Execute.Sql(@"
UPDATE Services SET ProviderID = (SELECT ProviderID FROM Providers where ProviderName='MSDNS.2012') WHERE ProviderID=(SELECT ProviderID FROM Providers where ProviderName='MSDNS');
GO
delete from ServiceDefaultProperties where ProviderID = (SELECT ProviderID FROM Providers where ProviderName='MSDNS');
GO
delete from Providers where ProviderName='MSDNS'
GO
");
		}
		public override void Down()
		{
		}
	}
}
