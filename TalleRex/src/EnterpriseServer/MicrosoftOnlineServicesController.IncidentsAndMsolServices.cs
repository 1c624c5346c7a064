/*
 * Fetches one Microsoft 365 incident for an organization, looks up an organization user, checks
 * and deletes stored MSOL service properties, lists the MSOL services reachable from a user's
 * packages, and checks whether a user principal has MFA enabled. Most methods hand off to injected
 * controllers or the Azure data provider. GetIncidentMessages and IsMfaEnabled instead resolve a
 * MicrosoftOnlineServices provider by service id and call it directly. Task logging wraps the
 * whole incident lookup, while IsMfaEnabled opens a task only to record a failure.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Security.Principal;
using TalleRex.Core.Common;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Lync;
using TalleRex.Core.Common.Providers.Base;
using TalleRex.Core.Common.Providers.Base.DNS;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.CommunicationService;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.ActiveDirectory;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.MicrosoftGraph;
using TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Core.Common.Providers.ResultObjects;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.Core.Common.SchedulerTasks.AAD;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Azure;
using TalleRex.CoreEnterpriseServer.Base.CRM.PersonalData;
using TalleRex.CoreEnterpriseServer.Base.HostedSolution;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Common;
using TalleRex.EnterpriseServer.Data;
using AccountCopySettings = TalleRex.CoreEnterpriseServer.Base.Azure.AccountCopySettings;

namespace TalleRex.EnterpriseServer
{
	public partial class MicrosoftOnlineServicesController : TalleRex.CoreEnterpriseServer.Code.Common.BaseDbContextController, IMicrosoftOnlineServicesController
	{
		public Incident GetIncidentMessages(int itemId, string incidentId)
		{
			// The task is started before the try because the finally block always calls
			// CompleteTask.
			_taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "GET_O365_IncidentMessages");

			try
			{
				var org = _organizationController.Value.GetOrganization(itemId);
				// A missing organization is raised as an exception so that it is logged and
				// rethrown like any other failure.
				if (org == null) throw new NullReferenceException("Organization not found");

				var settings = _organizationController.Value.GetOrganizationO365Settings(itemId);
				var mos = GetMicrosoftOnlineServices(GetMosServiceId(org.PackageId));

				// Incidents from every returned event are flattened and the first with a matching
				// Id is taken, so the method returns null when no incident matches.
				var result = mos.GetEventsForTenant(settings, new []{EventType.INCIDENT}, 7, ENGLISH_LOCALE)
					.Events.SelectMany(e => e.Incidents)
					.FirstOrDefault(e => e.Id == incidentId);

				return result;
			}
			catch (Exception ex)
			{
				_taskManager.Value.WriteError(ex);
				// The bare throw keeps the original stack trace, and the finally block still
				// closes the task.
				throw;
			}
			finally
			{
				_taskManager.Value.CompleteTask();
			}
		}
		
		public OrganizationUser GetAccount(int itemId, int accountId)
		{
			return _organizationController.Value.GetUserGeneralSettings(itemId, accountId);
		}

		public bool IsExistsMsolServicesProperties(int serviceId = 0)
		{
			return Singleton<AzureDataProvider>.Inst.IsExistsMsolServicesProperties(serviceId);
		}

		public void DeleteMsolServicesProperties()
		{
			Singleton<AzureDataProvider>.Inst.DeleteMsolServicesProperties();
		}

		public ServiceInfo[] GetAllMsolServices(int userId)
		{
			var services = new List<ServiceInfo>();
			
			// load user info
			var user = _microsoftOnlineServiceUtils.Value.GetUser(userId);
			
			// check all packages

			// start with my own packages
			// and get packages created by reseller
			foreach (var package in _packageController.Value.GetMyPackages(user.Id))
			{
				// get package packages
				foreach (var packagePackage in _packageController.Value.GetPackagePackages(package.PackageId, true))
				{
					// A failure resolving one package's service is swallowed, so that package is
					// skipped and the rest of the scan continues.
					try
					{
						// get package service
						var serviceId = _packageController.Value.GetPackageServiceId(packagePackage.PackageId, "MicrosoftOnlineServices");

						// check if the service is added
						if (services.All(s => s.ServiceId != serviceId))
						{
							var serviceInfo = _serverController.Value.GetServiceInfo(serviceId);

							if (serviceInfo != null)
								services.Add(serviceInfo);
						}
					}
					catch (Exception)
					{
						// skip
					}
				}
			}

			return services.ToArray();
		}
		
		public bool IsMfaEnabled(string userPrincipalName)
		{
			try
			{
				var serviceId = _dataProvider.Value.GetFirstServiceId("MicrosoftOnlineServices");
				// A null or zero service id means no MicrosoftOnlineServices service is
				// registered, so MFA is reported as off.
				if (serviceId.GetValueOrDefault() == 0) return false;
				
				var mos = GetMicrosoftOnlineServices(serviceId.Value);
				if (mos == null) return false;
				
				return mos.IsMfaEnabled(userPrincipalName);
			}
			catch (Exception e)
			{
				// The success path opens no task, so a short task is created here just to log the
				// error. Any exception yields false, which callers cannot tell apart from MFA
				// being disabled.
				_taskManager.Value.StartTask("MICROSOFT_ONLINE_SERVICES", "IsMfaEnabled");
				_taskManager.Value.WriteError(e);
				_taskManager.Value.CompleteTask();
				
				return false;
			}
		}
	}
}
