/*
 * Rewrites the GroupController column of ResourceGroups rows, replacing twelve old controller type
 * names with names under the TalleRex.EnterpriseServer.Code namespace, one UPDATE per controller.
 * Each statement matches only rows holding the exact old string. Rows with any other value,
 * including rows already on the new names, are left as they are.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// FluentMigrator runs migrations in ascending order of this version number and records each
	/// one it has applied, so this one runs after 3202 and before 3204.
	/// </summary>
	[Migration(3203, "#4395 Import Resources - nothing happen on click")]
	public class Migration3203 : Migration
	{
		public override void Up()
		{
			// Not every old name follows the TalleRex.EnterpriseServer.XController pattern. The
			// storage spaces row is matched under a TalleRex.Providers namespace, and the
			// Microsoft Online row is matched on a name without the Controller suffix. Keep both
			// old strings exactly as written, or those rows will not be found. Running the batch a
			// second time changes nothing, because no row still holds an old name.
			Execute.Sql(@"
UPDATE [dbo].[ResourceGroups] SET [GroupController] = 'TalleRex.EnterpriseServer.Code.OperatingSystems.OperatingSystemController' 
WHERE [GroupController] = 'TalleRex.EnterpriseServer.OperatingSystemController'

UPDATE [dbo].[ResourceGroups] SET [GroupController] = 'TalleRex.EnterpriseServer.Code.WebServers.WebServerController' 
WHERE [GroupController] = 'TalleRex.EnterpriseServer.WebServerController'

UPDATE [dbo].[ResourceGroups] SET [GroupController] = 'TalleRex.EnterpriseServer.Code.FtpServers.FtpServerController' 
WHERE [GroupController] = 'TalleRex.EnterpriseServer.FtpServerController'

UPDATE [dbo].[ResourceGroups] SET [GroupController] = 'TalleRex.EnterpriseServer.Code.MailServers.MailServerController' 
WHERE [GroupController] = 'TalleRex.EnterpriseServer.MailServerController'

UPDATE [dbo].[ResourceGroups] SET [GroupController] = 'TalleRex.EnterpriseServer.Code.DnsServers.DnsServerController' 
WHERE [GroupController] = 'TalleRex.EnterpriseServer.DnsServerController'

UPDATE [dbo].[ResourceGroups] SET [GroupController] = 'TalleRex.EnterpriseServer.Code.StatisticsServers.StatisticsServerController' 
WHERE [GroupController] = 'TalleRex.EnterpriseServer.StatisticsServerController'

UPDATE [dbo].[ResourceGroups] SET [GroupController] = 'TalleRex.EnterpriseServer.Code.SharePoint.HostedSharePointServerController' 
WHERE [GroupController] = 'TalleRex.EnterpriseServer.HostedSharePointServerController'

UPDATE [dbo].[ResourceGroups] SET [GroupController] = 'TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders.CynedexCloudFoldersController' 
WHERE [GroupController] = 'TalleRex.EnterpriseServer.CynedexCloudFoldersController'

UPDATE [dbo].[ResourceGroups] SET [GroupController] = 'TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces.CynedexStorageSpacesController' 
WHERE [GroupController] = 'TalleRex.Providers.HostedSolution.CynedexStorageSpaces.CynedexStorageSpacesController'

UPDATE [dbo].[ResourceGroups] SET [GroupController] = 'TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MicrosoftOnlineServicesController' 
WHERE [GroupController] = 'TalleRex.EnterpriseServer.MicrosoftOnlineServices'

UPDATE [dbo].[ResourceGroups] SET [GroupController] = 'TalleRex.EnterpriseServer.Code.SharePoint.HostedSharePointServerEntController' 
WHERE [GroupController] = 'TalleRex.EnterpriseServer.HostedSharePointServerEntController'

UPDATE [dbo].[ResourceGroups] SET [GroupController] = 'TalleRex.EnterpriseServer.Code.DatabaseServers.DatabaseServerController' 
WHERE [GroupController] = 'TalleRex.EnterpriseServer.DatabaseServerController'

GO
");
		}
		/// <summary>
		/// Down is empty, so rolling this migration back leaves the rewritten controller names in
		/// place.
		/// </summary>
		public override void Down()
		{
		}
	}
}
