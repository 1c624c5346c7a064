/*
 * Forwards Azure cost, consumption-report, overusage, role-assignment and customer-budget
 * operations to the enterprise server as HTTP POST requests. Every operation comes as a pair. The
 * async method awaits SendPostRequestAsync with a path under esMicrosoftOnlineServices and a
 * payload. The sync method runs the same request through AsyncHelpers.RunSync and blocks until it
 * completes. Both forms then check IsSuccess, throw the exception built by GetException on
 * failure, and otherwise return Data or nothing. No state is kept between calls and no call order
 * is required.
 */
using System;
using TalleRex.EnterpriseServer.Base;
using TalleRex.Providers.Base;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.ResourcesChart;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;

namespace TalleRex.EnterpriseServer.Client
{
	public partial class esMicrosoftOnlineServices: TalleRex.Base.BaseProxy.Base.ServiceProxy
	{
		#region Azure Costs
		/// <summary>
		/// Gets a chart of Azure cost by resource for the given billing year and month. The nine
		/// arguments are bundled into one anonymous object whose member names come from the
		/// parameter names, so renaming a parameter also renames the member sent. None of the
		/// arguments are checked on the client: a zero day, a month of 13 or null arrays are all
		/// sent unchanged.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.ResourcesChart.AzureResourcesDataChart GetAzureCostByResourcesData(int organizationItemId, int billingYear, int billingMonth, int currentDay, string resourceCategory, string resourceGroup, bool isSystemLevelMode, string[] resourceGroups, string[] subscriptions)
		{
			// RunSync waits for the posted request and hands back its result. The typed overload
			// asks for the response to be read as AzureResourcesDataChart, with object as the
			// payload type so the anonymous object can be passed.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.ResourcesChart.AzureResourcesDataChart, object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureCostByResourcesData"),
				new
					{
						organizationItemId,
						billingYear,
						billingMonth,
						currentDay,
						resourceCategory,
						resourceGroup,
						isSystemLevelMode,
						resourceGroups,
						subscriptions,
					}));

			// A failed result is turned into an exception here rather than returned, so callers
			// never see IsSuccess and must catch instead. The throw happens after RunSync has
			// returned, so this exception is raised directly and is not wrapped by the blocking
			// wait.
			if (!result.IsSuccess)
				throw result.GetException();

			// Data is passed back without any check on its content.
			return result.Data;
		}

		/// <summary>
		/// Async twin of GetAzureCostByResourcesData, posting to the same path with the same nine
		/// members. A change to the path string or the payload must be made in both methods, or the
		/// two will call the server differently.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.ResourcesChart.AzureResourcesDataChart> GetAzureCostByResourcesDataAsync(int organizationItemId, int billingYear, int billingMonth, int currentDay, string resourceCategory, string resourceGroup, bool isSystemLevelMode, string[] resourceGroups, string[] subscriptions)
		{
			// Awaiting directly leaves the calling thread free, unlike the RunSync wrapper above.
			var result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.ResourcesChart.AzureResourcesDataChart, object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureCostByResourcesData"),
					new
					{
						organizationItemId,
						billingYear,
						billingMonth,
						currentDay,
						resourceCategory,
						resourceGroup,
						isSystemLevelMode,
						resourceGroups,
						subscriptions,
					});

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Sends a package id and a DateTime to the SetMinAzureBillingDate path. The DateTime is
		/// placed in the payload exactly as the caller supplied it, with no conversion of its Kind.
		/// </summary>
		public void SetMinAzureBillingDate(int packageId, System.DateTime minAzureBillingDate)
		{
			// The non-generic SendPostRequestAsync is used because no response value is read; only
			// the success flag on its result matters.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetMinAzureBillingDate"),
				new
					{
						packageId,
						minAzureBillingDate
					}));

			if (!result.IsSuccess)
				throw result.GetException();
		}

		/// <summary>
		/// Async form of SetMinAzureBillingDate with the same path and members. A failure surfaces
		/// as the exception from GetException when the task is awaited.
		/// </summary>
		public async System.Threading.Tasks.Task SetMinAzureBillingDateAsync(int packageId, System.DateTime minAzureBillingDate)
		{
			var result = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetMinAzureBillingDate"),
				new
					{
						packageId,
						minAzureBillingDate
					});

			if (!result.IsSuccess)
				throw result.GetException();
		}
		#endregion

		#region Azure Consumption Report
		/// <summary>
		/// Asks the server to produce a consumption report file for one billing month, using the
		/// given directory and file name. Nothing is returned, so a caller learns of failure only
		/// through the thrown exception. The directory and file strings are sent as they are, with
		/// no check here.
		/// </summary>
		public void GenerateConsumptionReportFile(int itemId, int packageId, string directory, string file, int billingYear, int billingMonth, bool isAdminFormat)
		{
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/GenerateConsumptionReportFile"),
				new
					{
						itemId,
						packageId,
						directory,
						file,
						billingYear,
						billingMonth,
						isAdminFormat,
					}));

			if (!result.IsSuccess)
				throw result.GetException();
		}

		/// <summary>
		/// Async form of GenerateConsumptionReportFile with the identical seven-member payload.
		/// </summary>
		public async System.Threading.Tasks.Task GenerateConsumptionReportFileAsync(int itemId, int packageId, string directory, string file, int billingYear, int billingMonth, bool isAdminFormat)
		{
			var result = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/GenerateConsumptionReportFile"),
					new
					{
						itemId,
						packageId,
						directory,
						file,
						billingYear,
						billingMonth,
						isAdminFormat,
					});

			if (!result.IsSuccess)
				throw result.GetException();
		}

		/// <summary>
		/// Unlike GenerateConsumptionReportFile, this variant takes no directory or file. It
		/// returns the report content as a byte array from Data, so the caller decides where the
		/// bytes go.
		/// </summary>
		public byte[] GenerateConsumptionReportData(int itemId, int packageId, int billingYear, int billingMonth, bool isAdminFormat)
		{
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/GenerateConsumptionReportData"),
				new
					{
						itemId,
						packageId,
						billingYear,
						billingMonth,
						isAdminFormat,
					}));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Async form of GenerateConsumptionReportData, posting the same five members and returning
		/// the byte array from Data.
		/// </summary>
		public async System.Threading.Tasks.Task<byte[]> GenerateConsumptionReportDataAsync(int itemId, int packageId, int billingYear, int billingMonth, bool isAdminFormat)
		{
			var result = await SendPostRequestAsync<byte[], object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/GenerateConsumptionReportData"),
					new
					{
						itemId,
						packageId,
						billingYear,
						billingMonth,
						isAdminFormat,
					});

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}
		#endregion

		#region Azure Aggregate Consumption Report
		/// <summary>
		/// Builds a report across a span of billing months. The start and end are sent as four
		/// separate ints rather than dates, so no ordering or range check happens here. A start
		/// month that falls after the end month is sent unchanged.
		/// </summary>
		public byte[] GenerateAggregatedConsumptionReportData(int itemId, int billingYearFrom, int billingMonthFrom, int billingYearTo, int billingMonthTo)
		{
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<byte[], object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/GenerateAggregatedConsumptionReportData"),
				new
					{
						itemId,
						billingYearFrom,
						billingMonthFrom,
						billingYearTo,
						billingMonthTo,
					}));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Async form of GenerateAggregatedConsumptionReportData with the same five members.
		/// </summary>
		public async System.Threading.Tasks.Task<byte[]> GenerateAggregatedConsumptionReportDataAsync(int itemId, int billingYearFrom, int billingMonthFrom, int billingYearTo, int billingMonthTo)
		{
			var result = await SendPostRequestAsync<byte[], object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/GenerateAggregatedConsumptionReportData"),
					new
					{
						itemId,
						billingYearFrom,
						billingMonthFrom,
						billingYearTo,
						billingMonthTo,
					});

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}
		#endregion

		#region Azure Aggregate Consumption Report in ES Task
		/// <summary>
		/// Takes the same range inputs as GenerateAggregatedConsumptionReportData plus a UserInfo,
		/// which travels inside the payload as a nested object. Instead of report bytes, the
		/// server's answer is read as a single int, which is handed back unchanged.
		/// </summary>
		public int RunGenerateAggregatedConsumptionReportDataTask(int itemId, int billingYearFrom, int billingMonthFrom, int billingYearTo, int billingMonthTo, TalleRex.EnterpriseServer.Base.Users.UserInfo userForNotification)
		{
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/RunGenerateAggregatedConsumptionReportDataTask"),
					new
					{
						itemId,
						billingYearFrom,
						billingMonthFrom,
						billingYearTo,
						billingMonthTo,
						userForNotification
					}));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Async form of RunGenerateAggregatedConsumptionReportDataTask. userForNotification is
		/// serialized with the five range members, so a null user is sent as null.
		/// </summary>
		public async System.Threading.Tasks.Task<int> RunGenerateAggregatedConsumptionReportDataTaskAsync(int itemId, int billingYearFrom, int billingMonthFrom, int billingYearTo, int billingMonthTo, TalleRex.EnterpriseServer.Base.Users.UserInfo userForNotification)
		{
			var result = await SendPostRequestAsync<int, object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/RunGenerateAggregatedConsumptionReportDataTask"),
					new
					{
						itemId,
						billingYearFrom,
						billingMonthFrom,
						billingYearTo,
						billingMonthTo,
						userForNotification
					});

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}
		#endregion

		#region Azure Global Overusage
		/// <summary>
		/// Takes no organization id, only year, month and currentDay, so this client does not scope
		/// the request to one organization.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Azure.PerDayStackData GetAzurePerDayPerOrganizationData(int billingYear, int billingMonth, int currentDay)
		{
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Azure.PerDayStackData, object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzurePerDayPerOrganizationData"),
				new
					{
						billingYear,
						billingMonth,
						currentDay,
					}));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Async form of GetAzurePerDayPerOrganizationData, posting the same three members to the
		/// same path.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Azure.PerDayStackData> GetAzurePerDayPerOrganizationDataAsync(int billingYear, int billingMonth, int currentDay)
		{
			var result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Azure.PerDayStackData, object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzurePerDayPerOrganizationData"),
					new
					{
						billingYear,
						billingMonth,
						currentDay,
					});

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}
		#endregion

		#region Azure Resource Usage Report
		/// <summary>
		/// Gets per-day data per resource for one organization. isAdminReport is passed through as
		/// a flag. resourceGroups and subscriptions are both passed as given, whether null, empty
		/// or filled.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Azure.PerDayStackData GetAzurePerDayPerResourceData(int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isAdminReport, string[] resourceGroups, string[] subscriptions)
		{
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Azure.PerDayStackData, object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzurePerDayPerResourceData"),
					new
					{
						organizationItemId,
						billingYear,
						billingMonth,
						currentDay,
						isAdminReport,
						resourceGroups,
						subscriptions
					}));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Async form of GetAzurePerDayPerResourceData, whose seven members must stay in step with
		/// the sync version.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Azure.PerDayStackData> GetAzurePerDayPerResourceDataAsync(int organizationItemId, int billingYear, int billingMonth, int currentDay, bool isAdminReport, string[] resourceGroups, string[] subscriptions)
		{
			var result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Azure.PerDayStackData, object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzurePerDayPerResourceData"),
					new
					{
						organizationItemId,
						billingYear,
						billingMonth,
						currentDay,
						isAdminReport,
						resourceGroups,
						subscriptions
					});

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// The argument order here is year, month, then organization id, unlike the per-resource
		/// method where the organization id comes first. All three are int, so a positional caller
		/// that swaps them still compiles and sends the wrong values.
		/// </summary>
		public TalleRex.EnterpriseServer.Base.Azure.ConsumedReport GetAzureConsumedReport(int billingYear, int billingMonth, int organizationItemId)
		{
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Azure.ConsumedReport, object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureConsumedReport"),
				new
					{
						billingYear,
						billingMonth,
						organizationItemId,
					}));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Async form of GetAzureConsumedReport, posting the same three members.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Azure.ConsumedReport> GetAzureConsumedReportAsync(int billingYear, int billingMonth, int organizationItemId)
		{
			var result = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Azure.ConsumedReport, object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureConsumedReport"),
					new
					{
						billingYear,
						billingMonth,
						organizationItemId,
					});

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// The result type is a nullable DateTime, so Data can be null. It is returned without
		/// being replaced by a default, and callers must handle the no-value case.
		/// </summary>
		public System.DateTime? GetAzureUtilizationRecordsLastTime(int itemId)
		{
			// Here the bare itemId int is posted as the payload instead of an anonymous object, so
			// the body carries a single value with no member name. Wrapping it would change what
			// the server receives.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<System.DateTime?, object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureUtilizationRecordsLastTime"),
				itemId));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Async form that also posts the bare itemId and returns the nullable DateTime as
		/// received.
		/// </summary>
		public async System.Threading.Tasks.Task<System.DateTime?> GetAzureUtilizationRecordsLastTimeAsync(int itemId)
		{
			var result = await SendPostRequestAsync<System.DateTime?, object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureUtilizationRecordsLastTime"),
				itemId);

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}
		#endregion

		#region AzureRM / GraphAPI RBAC Assignments
		/// <summary>
		/// Posts only the bare item id to the AssignRequiredRolesIfNotExists path. No value is
		/// returned, so success is known only by the absence of an exception.
		/// </summary>
		public void AssignRequiredRolesIfNotExists(int itemId)
		{
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/AssignRequiredRolesIfNotExists"),
				itemId));

			if (!result.IsSuccess)
				throw result.GetException();
		}

		/// <summary>
		/// Async form of AssignRequiredRolesIfNotExists, posting the same bare item id.
		/// </summary>
		public async System.Threading.Tasks.Task AssignRequiredRolesIfNotExistsAsync(int itemId)
		{
			var result = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/AssignRequiredRolesIfNotExists"),
				itemId);

			if (!result.IsSuccess)
				throw result.GetException();
		}

		/// <summary>
		/// subscriptionId defaults to null and is still placed in the anonymous object when
		/// omitted, with the value null. Neither userPrincipalName nor objectId is checked here, so
		/// either may be sent empty or null.
		/// </summary>
		public void AssignAzureRoleToUser(int itemId, string userPrincipalName, string objectId, string roleName, string subscriptionId = null)
		{
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/AssignAzureRoleToUser"),
					new
					{
						itemId,
						userPrincipalName,
						objectId,
						roleName,
						subscriptionId
					}));

			if (!result.IsSuccess)
				throw result.GetException();
		}

		/// <summary>
		/// Async form of AssignAzureRoleToUser, with the same five members and the same null
		/// default for subscriptionId.
		/// </summary>
		public async System.Threading.Tasks.Task AssignAzureRoleToUserAsync(int itemId, string userPrincipalName, string objectId, string roleName, string subscriptionId = null)
		{
			var result = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/AssignAzureRoleToUser"),
					new
					{
						itemId,
						userPrincipalName,
						objectId,
						roleName,
						subscriptionId
					});

			if (!result.IsSuccess)
				throw result.GetException();
		}

		/// <summary>
		/// Mirror of AssignAzureRoleToUser that posts the same five members to the delete path.
		/// Keep both payloads aligned when one changes.
		/// </summary>
		public void DeleteAzureRoleFromUser(int itemId, string userPrincipalName, string objectId, string roleName, string subscriptionId = null)
		{
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteAzureRoleFromUser"),
					new
					{
						itemId,
						userPrincipalName,
						objectId,
						roleName,
						subscriptionId
					}));

			if (!result.IsSuccess)
				throw result.GetException();
		}

		/// <summary>
		/// Async form of DeleteAzureRoleFromUser, posting the same five members to the delete path.
		/// </summary>
		public async System.Threading.Tasks.Task DeleteAzureRoleFromUserAsync(int itemId, string userPrincipalName, string objectId, string roleName, string subscriptionId = null)
		{
			var result = await SendPostRequestAsync(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteAzureRoleFromUser"),
					new
					{
						itemId,
						userPrincipalName,
						objectId,
						roleName,
						subscriptionId
					});

			if (!result.IsSuccess)
				throw result.GetException();
		}

		/// <summary>
		/// Returns the role definitions array from Data. When subscriptionId is omitted, null is
		/// sent for it.
		/// </summary>
		public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM.AzureRoleDefinition[] GetAzureRoleDefinitions(int itemId, string subscriptionId = null)
		{
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM.AzureRoleDefinition[], object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureRoleDefinitions"),
					new
					{
						itemId,
						subscriptionId
					}));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Async form of GetAzureRoleDefinitions, with the same two members and the same null
		/// default.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM.AzureRoleDefinition[]> GetAzureRoleDefinitionsAsync(int itemId, string subscriptionId = null)
		{
			var result = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM.AzureRoleDefinition[], object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureRoleDefinitions"),
					new
					{
						itemId,
						subscriptionId
					});

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Uses the same two-member payload as GetAzureRoleDefinitions, but the path and the
		/// element type of the returned array differ.
		/// </summary>
		public TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM.AzureUserRoleAssignment[] GetAzureUserRoleAssignments(int itemId, string subscriptionId = null)
		{
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM.AzureUserRoleAssignment[], object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureUserRoleAssignments"),
					new
					{
						itemId,
						subscriptionId
					}));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Async form of GetAzureUserRoleAssignments, returning the array from Data without
		/// changes.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM.AzureUserRoleAssignment[]> GetAzureUserRoleAssignmentsAsync(int itemId, string subscriptionId = null)
		{
			var result = await SendPostRequestAsync<TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM.AzureUserRoleAssignment[], object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAzureUserRoleAssignments"),
					new
					{
						itemId,
						subscriptionId
					});

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}
		#endregion

		#region Azure Customer Budget
		/// <summary>
		/// The server's answer is itself a ResultObject. This method checks only the outer
		/// IsSuccess and hands that ResultObject back untouched, leaving whatever it reports for
		/// the caller to read.
		/// </summary>
		public TalleRex.Providers.Base.ResultObjects.ResultObject SyncAzureCustomerBudget(int itemId)
		{
			// Like GetAzureUtilizationRecordsLastTime, this posts the bare itemId rather than
			// wrapping it.
			var result = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/SyncAzureCustomerBudget"),
				itemId));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Async form of SyncAzureCustomerBudget, with the same bare payload and the same untouched
		/// return.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.Providers.Base.ResultObjects.ResultObject> SyncAzureCustomerBudgetAsync(int itemId)
		{
			var result = await SendPostRequestAsync<TalleRex.Providers.Base.ResultObjects.ResultObject, object>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/SyncAzureCustomerBudget"),
				itemId);

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}
		#endregion

	}
}
