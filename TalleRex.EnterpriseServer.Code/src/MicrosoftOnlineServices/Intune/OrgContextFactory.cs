/*
 * Builds the per-organization OrgContext that the app executors read from. First it checks the
 * org's Autopilot deploy settings. When the userless key is near expiry or bound to a domain other
 * than the current default, it generates a new key and saves the settings, so the context and any
 * later RequireExtraUpdate check see the fresh key and creation time. Huntress keys come from the
 * org's general settings, while the proxy, the O365 settings and the skip flag pass through
 * unchanged.
 */
using Microsoft.Azure.Amqp.Framing;
using Microsoft.EntityFrameworkCore;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune
{
	public class OrgContextFactory : IOrgContextFactory
	{
		private ITaskManager _taskManager;
		private IDbContextFactory _dbContextFactory;
		private IOrganizationController _organizationController;
		private readonly IServiceProvider _serviceProvider;

		public OrgContextFactory(ITaskManager taskManager, IDbContextFactory dbContextFactory, IOrganizationController organizationController, IServiceProvider serviceProvider)
		{
			_taskManager = taskManager;
			_dbContextFactory = dbContextFactory;
			_organizationController = organizationController;
			_serviceProvider = serviceProvider;
		}

		public async Task<OrgContext> CreateOrgContext(int orgItemId, OrganizationO365Settings o365Settings, MicrosoftOnlineServicesProxy mos, bool skipNotChangedApps)
		{
			await using var db = _dbContextFactory.Create();
			_taskManager.Write($"Get OrgContext for orgItemId {orgItemId}");

			_taskManager.Write($"Update Agent Userless Keys OrgContext");

			var wakds = _organizationController.GetWindowsAgentIntuneDeploySettings(orgItemId);

			// Null settings mean Autopilot is off. No key work is done, and the context gets null
			// userless fields and false for the three assignment flags.
			if (wakds == null)
			{
				_taskManager.Write($"[{orgItemId}] Autopilot is disabled for this organization.");
			}
			else
			{
				var defaultDomain = _organizationController.GetOrganizationDomains(orgItemId, true).FirstOrDefault(d => d.IsDefault);
				// With no default domain the comparison is against null, so a stored userless
				// domain still counts as changed and a new key is generated with a null domain.
				if (wakds.IsUserlessAlmostExpired || wakds.UserlessDomain != defaultDomain?.DomainName)
				{
					_taskManager.Write($"[{orgItemId}] GenerateNewUserlessKey started");
					wakds.GenerateNewUserlessKey(defaultDomain?.DomainName);
					_organizationController.SetWindowsAgentIntuneDeploySettings(orgItemId, wakds);
				}
			}

			var orgGeneralSettings = _organizationController.GetOrganizationGeneralSettings(orgItemId, true);

			// FirstAsync throws when no organization row matches orgItemId, so a missing org fails
			// here rather than yielding a null name.
			return new OrgContext()
			{
				OrgName = await db.ExchangeOrganizations.Where(o => o.ItemID == orgItemId).Select(o => o.OrganizationID).FirstAsync(),

			UserlessDomain = wakds?.UserlessDomain,
			UserlessKey = wakds?.UserlessKey,
			UserlessCreatedUtc = wakds?.UserlessCreatedUtc,

			HuntressAccountKey = orgGeneralSettings?.HuntressAccountKey,
				HuntressOrganizationKey = orgGeneralSettings?.HuntressOrganizationKey,
				HuntressKeysUpdatedUtc = orgGeneralSettings?.HuntressKeysUpdatedUtc,

				Mos = mos,
				O365Settings = o365Settings,
				SkipNotChangedApps = skipNotChangedApps,

			AssignRequiredAllDevices = wakds?.AssignRequiredAllDevices ?? false,
			AssignRequiredAllUsers = wakds?.AssignRequiredAllUsers ?? false,
			LinkToEsp = wakds?.LinkToEsp ?? false,
				ServiceProvider = _serviceProvider,
			};
		}
	}
}
