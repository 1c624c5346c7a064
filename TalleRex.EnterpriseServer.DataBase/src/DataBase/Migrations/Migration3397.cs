/*
 * Moves PeerRoleModules rows for the edit_connect_wise_company_id control from the Home page to
 * the ConnectWise page.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3397, "#10979 System Settings - Partner Organization")]
	public class Migration3397 : Migration
	{
		public override void Up()
		{
			Execute.Sql(@"
UPDATE [PeerRoleModules]
   SET [Page] = 'ConnectWise'
 WHERE [Page] = 'Home' And [Control] = 'edit_connect_wise_company_id'
GO
");
		}

		/// <summary>
		/// Down is empty, so rows stay on ConnectWise after a rollback.
		/// </summary>
		public override void Down()
		{
		}
	}
}
