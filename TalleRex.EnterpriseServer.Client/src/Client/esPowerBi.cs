/*
 * Exposes six data sets from the esPowerBi server routes, each as a synchronous method with an
 * Async twin. Every method posts an empty anonymous object to its route, since none of these calls
 * takes parameters, and then checks IsSuccess. A failed response is rethrown as the exception it
 * carries, and a successful one yields its Data array. The synchronous versions run the same
 * SendPostRequestAsync call through AsyncHelpers.RunSync, so they return only once a response is
 * in hand. The class declares no fields of its own.
 */
using System;
using System.Data.Common;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.DatabaseServers;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.PowerBi;
using TalleRex.EnterpriseServer.Base.PublicLinks;
using TalleRex.EnterpriseServer.Base.Reports;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport;
using TalleRex.Providers.Base.ResultObjects;
namespace TalleRex.EnterpriseServer.Client
{
	// PowerBi related service methods
	public class esPowerBi : ServiceProxy
	{
		public PackageAddon[] GetPackageAddons()
		{
			// This route string is repeated in the Async twin below. Renaming the endpoint means
			// changing both copies, or the two methods will post to different routes.
			ApiResponse<PackageAddon[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PackageAddon[], object>(EnviromentHelper.GetUri("esPowerBi/GetPackageAddons"), new {}));
			if (!response.IsSuccess)
			{
				// On failure Data is never read, so the caller gets the exception from
				// GetException instead of any array.
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<PackageAddon[]> GetPackageAddonsAsync()
		{
			// This is the same request as GetPackageAddons, but awaited rather than run through
			// RunSync. The caller receives a Task and must await it to get the array or the
			// exception.
			ApiResponse<PackageAddon[]> response = await SendPostRequestAsync<PackageAddon[], object>(EnviromentHelper.GetUri("esPowerBi/GetPackageAddons"), new {});
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public Package[] GetPackages()
		{
			// new {} is passed because SendPostRequestAsync takes a body argument even when the
			// route needs no input.
			ApiResponse<Package[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Package[], object>(EnviromentHelper.GetUri("esPowerBi/GetPackages"), new {}));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<Package[]> GetPackagesAsync()
		{
			ApiResponse<Package[]> response = await SendPostRequestAsync<Package[], object>(EnviromentHelper.GetUri("esPowerBi/GetPackages"), new {});
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public Customer[] GetCustomers()
		{
			ApiResponse<Customer[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Customer[], object>(EnviromentHelper.GetUri("esPowerBi/GetCustomers"), new {}));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<Customer[]> GetCustomersAsync()
		{
			ApiResponse<Customer[]> response = await SendPostRequestAsync<Customer[], object>(EnviromentHelper.GetUri("esPowerBi/GetCustomers"), new {});
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public DeviceReportBase[] GetDevices()
		{
			ApiResponse<DeviceReportBase[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DeviceReportBase[], object>(EnviromentHelper.GetUri("esPowerBi/GetDevices"), new {}));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<DeviceReportBase[]> GetDevicesAsync()
		{
			ApiResponse<DeviceReportBase[]> response = await SendPostRequestAsync<DeviceReportBase[], object>(EnviromentHelper.GetUri("esPowerBi/GetDevices"), new {});
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public OrganizationUserExtra[] GetOrgUsers()
		{
			ApiResponse<OrganizationUserExtra[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationUserExtra[], object>(EnviromentHelper.GetUri("esPowerBi/GetOrgUsers"), new {}));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<OrganizationUserExtra[]> GetOrgUsersAsync()
		{
			// The returned array is whatever the response carried in Data. This method adds no
			// copying, sorting or null check of its own.
			ApiResponse<OrganizationUserExtra[]> response = await SendPostRequestAsync<OrganizationUserExtra[], object>(EnviromentHelper.GetUri("esPowerBi/GetOrgUsers"), new {});
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public CustomersQuotasReportItem[] GetCustomersQuotasReport()
		{
			// Like the other getters here, it passes no filter, so whatever subset the report
			// covers is chosen entirely on the server side of esPowerBi/GetCustomersQuotasReport.
			ApiResponse<CustomersQuotasReportItem[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<CustomersQuotasReportItem[], object>(EnviromentHelper.GetUri("esPowerBi/GetCustomersQuotasReport"), new {}));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<CustomersQuotasReportItem[]> GetCustomersQuotasReportAsync()
		{
			ApiResponse<CustomersQuotasReportItem[]> response = await SendPostRequestAsync<CustomersQuotasReportItem[], object>(EnviromentHelper.GetUri("esPowerBi/GetCustomersQuotasReport"), new {});
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

	}
}
