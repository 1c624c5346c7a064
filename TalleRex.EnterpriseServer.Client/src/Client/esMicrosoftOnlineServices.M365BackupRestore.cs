/*
 * Gives client code typed calls to enterprise-server endpoints for Microsoft 365 backup:
 * notification enrolment, takeover, billing setup, restore-point search and browse, restore
 * sessions, backup reports and a product list. Each call builds a URI from a path under
 * esMicrosoftOnlineServices, POSTs a body through the inherited SendPostRequestAsync and unwraps
 * the response envelope. When IsSuccess is false it throws the envelope's exception, and otherwise
 * it returns Data. Most operations come as a pair: an Async method that awaits the request, and a
 * blocking twin that runs the same request through AsyncHelpers.RunSync. The class is partial and
 * derives from ServiceProxy, which supplies the request helper.
 */
using System;
using System.Xml.Serialization;
using System.Data;
using System.Net.Http;
using System.Text.Json;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
	public partial class esMicrosoftOnlineServices: ServiceProxy
	{
		/// <summary>
		/// Only an awaiting form is offered, so callers must be async. The four arguments travel
		/// together in one object body, and the enrolment outcome comes back as the typed result.
		/// </summary>
		public async Task<M365BackupNotificationEnrolmentResult> EnrolM365BackupNotificationRecipientAsync(int itemId, string authCode, string redirectUri, string email)
		{
			// The anonymous object's property names are what the request body carries, so renaming
			// one changes the field the server receives even though the C# still compiles.
			var result = await SendPostRequestAsync<M365BackupNotificationEnrolmentResult, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/EnrolM365BackupNotificationRecipient"), new
			{
				itemId = itemId,
				authCode = authCode,
				redirectUri = redirectUri,
				email = email,
			});

			// A failed call never returns a partial value: the caller gets the exception built
			// from the envelope, and execution stops here.
			if (!result.IsSuccess)
				throw result.GetException();

			// Data is handed back as deserialized, with no further checks or defaults applied on
			// the client.
			return result.Data;
		}

		/// <summary>
		/// Blocks the calling thread until the POST finishes by wrapping the async request in
		/// AsyncHelpers.RunSync, then applies the same success check as the awaiting version.
		/// </summary>
		public M365BackupTakeoverResult ResumeM365BackupTakeover(int itemId)
		{
			// The body is the bare integer itemId rather than an object with an itemId field, so
			// this wire shape differs from the multi-argument calls.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupTakeoverResult, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ResumeM365BackupTakeover"), itemId));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		public async Task<M365BackupTakeoverResult> ResumeM365BackupTakeoverAsync(int itemId)
		{
			// Uses the same endpoint path string as the blocking twin. If the path changes in one
			// method, the other must be changed to match or the pair will diverge.
			var result = await SendPostRequestAsync<M365BackupTakeoverResult, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ResumeM365BackupTakeover"), itemId);

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// subscriptionId, resourceGroup and region are forwarded exactly as given. No emptiness or
		/// format check happens on the client, so bad values surface only as a server-side failure
		/// thrown below.
		/// </summary>
		public M365BackupBillingPolicyResult ProvisionM365BackupBillingPolicy(int itemId, string subscriptionId, string resourceGroup, string region)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupBillingPolicyResult, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ProvisionM365BackupBillingPolicy"), new
			{
				itemId = itemId,
				subscriptionId = subscriptionId,
				resourceGroup = resourceGroup,
				region = region,
			}));

			// Any server-side rejection of the subscription, group or region comes back here as a
			// thrown exception, not as a failed result object.
			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		public async Task<M365BackupBillingPolicyResult> ProvisionM365BackupBillingPolicyAsync(int itemId, string subscriptionId, string resourceGroup, string region)
		{
			var result = await SendPostRequestAsync<M365BackupBillingPolicyResult, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ProvisionM365BackupBillingPolicy"), new
			{
				itemId = itemId,
				subscriptionId = subscriptionId,
				resourceGroup = resourceGroup,
				region = region,
			});

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Returns the same result type as ReactivateM365BackupPolicies, and, like it, sends only
		/// the bare itemId as the body.
		/// </summary>
		public M365BackupOnboardingResult EnableM365BackupBillingService(int itemId)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupOnboardingResult, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/EnableM365BackupBillingService"), itemId));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		public async Task<M365BackupOnboardingResult> EnableM365BackupBillingServiceAsync(int itemId)
		{
			var result = await SendPostRequestAsync<M365BackupOnboardingResult, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/EnableM365BackupBillingService"), itemId);

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Shares M365BackupOnboardingResult with EnableM365BackupBillingService, so callers can
		/// inspect either outcome with the same code.
		/// </summary>
		public M365BackupOnboardingResult ReactivateM365BackupPolicies(int itemId)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupOnboardingResult, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ReactivateM365BackupPolicies"), itemId));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		public async Task<M365BackupOnboardingResult> ReactivateM365BackupPoliciesAsync(int itemId)
		{
			var result = await SendPostRequestAsync<M365BackupOnboardingResult, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ReactivateM365BackupPolicies"), itemId);

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Takes several protection units at once, in contrast to the browse call, which takes one
		/// unit plus a query expression. Both calls return the same M365BackupRestorePointSearch
		/// type.
		/// </summary>
		public M365BackupRestorePointSearch SearchM365BackupRestorePoints(int itemId, string[] protectionUnitIds, DateTime startDateTime, DateTime endDateTime, string preference)
		{
			// The startDateTime and endDateTime window and the preference string are forwarded
			// unchanged. Any ordering of start and end is left to the server.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupRestorePointSearch, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SearchM365BackupRestorePoints"), new
			{
				itemId = itemId,
				protectionUnitIds = protectionUnitIds,
				startDateTime = startDateTime,
				endDateTime = endDateTime,
				preference = preference,
			}));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		public async Task<M365BackupRestorePointSearch> SearchM365BackupRestorePointsAsync(int itemId, string[] protectionUnitIds, DateTime startDateTime, DateTime endDateTime, string preference)
		{
			var result = await SendPostRequestAsync<M365BackupRestorePointSearch, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SearchM365BackupRestorePoints"), new
			{
				itemId = itemId,
				protectionUnitIds = protectionUnitIds,
				startDateTime = startDateTime,
				endDateTime = endDateTime,
				preference = preference,
			});

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Narrows to a single protectionUnitId and adds queryExpression. The search result type is
		/// the same as in SearchM365BackupRestorePoints, so both feed the same caller code.
		/// </summary>
		public M365BackupRestorePointSearch BrowseM365BackupRestorePoints(int itemId, string protectionUnitId, DateTime startDateTime, DateTime endDateTime, string queryExpression)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupRestorePointSearch, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/BrowseM365BackupRestorePoints"), new
			{
				itemId = itemId,
				protectionUnitId = protectionUnitId,
				startDateTime = startDateTime,
				endDateTime = endDateTime,
				queryExpression = queryExpression,
			}));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		public async Task<M365BackupRestorePointSearch> BrowseM365BackupRestorePointsAsync(int itemId, string protectionUnitId, DateTime startDateTime, DateTime endDateTime, string queryExpression)
		{
			var result = await SendPostRequestAsync<M365BackupRestorePointSearch, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/BrowseM365BackupRestorePoints"), new
			{
				itemId = itemId,
				protectionUnitId = protectionUnitId,
				startDateTime = startDateTime,
				endDateTime = endDateTime,
				queryExpression = queryExpression,
			});

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Restores from a list of restorePointIds for one workloadName. The activate flag and
		/// destinationType are passed through without interpretation.
		/// </summary>
		public M365BackupRestoreSession StartM365BackupRestore(int itemId, string workloadName, string[] restorePointIds, string destinationType, bool activate)
		{
			// The returned M365BackupRestoreSession is the same type GetM365BackupRestoreSession
			// returns, so a caller can poll with it once it holds a session id.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupRestoreSession, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/StartM365BackupRestore"), new
			{
				itemId = itemId,
				workloadName = workloadName,
				restorePointIds = restorePointIds,
				destinationType = destinationType,
				activate = activate,
			}));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		public async Task<M365BackupRestoreSession> StartM365BackupRestoreAsync(int itemId, string workloadName, string[] restorePointIds, string destinationType, bool activate)
		{
			var result = await SendPostRequestAsync<M365BackupRestoreSession, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/StartM365BackupRestore"), new
			{
				itemId = itemId,
				workloadName = workloadName,
				restorePointIds = restorePointIds,
				destinationType = destinationType,
				activate = activate,
			});

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Unlike StartM365BackupRestore, this takes a single restorePointId plus a
		/// searchResponseId, pairing one restore point with a prior search response.
		/// </summary>
		public M365BackupRestoreSession StartM365BackupGranularRestore(int itemId, string workloadName, string restorePointId, string searchResponseId, string destinationType, bool activate)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupRestoreSession, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/StartM365BackupGranularRestore"), new
			{
				itemId = itemId,
				workloadName = workloadName,
				restorePointId = restorePointId,
				searchResponseId = searchResponseId,
				destinationType = destinationType,
				activate = activate,
			}));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		public async Task<M365BackupRestoreSession> StartM365BackupGranularRestoreAsync(int itemId, string workloadName, string restorePointId, string searchResponseId, string destinationType, bool activate)
		{
			var result = await SendPostRequestAsync<M365BackupRestoreSession, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/StartM365BackupGranularRestore"), new
			{
				itemId = itemId,
				workloadName = workloadName,
				restorePointId = restorePointId,
				searchResponseId = searchResponseId,
				destinationType = destinationType,
				activate = activate,
			});

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Looks one session up by workloadName and restoreSessionId. Both strings go to the server
		/// unchecked, so an unknown id shows up only as a thrown exception or as whatever Data the
		/// server sends.
		/// </summary>
		public M365BackupRestoreSession GetM365BackupRestoreSession(int itemId, string workloadName, string restoreSessionId)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupRestoreSession, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupRestoreSession"), new
			{
				itemId = itemId,
				workloadName = workloadName,
				restoreSessionId = restoreSessionId,
			}));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		public async Task<M365BackupRestoreSession> GetM365BackupRestoreSessionAsync(int itemId, string workloadName, string restoreSessionId)
		{
			var result = await SendPostRequestAsync<M365BackupRestoreSession, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupRestoreSession"), new
			{
				itemId = itemId,
				workloadName = workloadName,
				restoreSessionId = restoreSessionId,
			});

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Lists sessions for the item using the bare-integer body shape, with no workload or
		/// session filter on the client side.
		/// </summary>
		public M365BackupRestoreSessionList GetM365BackupRestoreSessions(int itemId)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<M365BackupRestoreSessionList, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupRestoreSessions"), itemId));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		public async Task<M365BackupRestoreSessionList> GetM365BackupRestoreSessionsAsync(int itemId)
		{
			var result = await SendPostRequestAsync<M365BackupRestoreSessionList, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupRestoreSessions"), itemId);

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// The start and end DateTime values are serialized as given. No time-zone conversion is
		/// done here before sending.
		/// </summary>
		public BackupReportEvent[] GetM365BackupReportEvents(int itemId, DateTime start, DateTime end)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<BackupReportEvent[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupReportEvents"), new
			{
				itemId = itemId,
				start = start,
				end = end,
			}));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		public async Task<BackupReportEvent[]> GetM365BackupReportEventsAsync(int itemId, DateTime start, DateTime end)
		{
			var result = await SendPostRequestAsync<BackupReportEvent[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupReportEvents"), new
			{
				itemId = itemId,
				start = start,
				end = end,
			});

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// The parameter is named result, so the local that holds the response is result2. C# does
		/// not allow a local to reuse a parameter's name in the same scope.
		/// </summary>
		public DataTable GetM365BackupReportObjectsByDate(int itemId, DateTime date, int? result)
		{
			// The nullable result filter is sent even when null, so the body always has a result
			// field and the server decides what null means.
			var result2 = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataTable, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupReportObjectsByDate"), new
			{
				itemId = itemId,
				date = date,
				result = result,
			}));

			if (!result2.IsSuccess)
				throw result2.GetException();

			return result2.Data;
		}

		public async Task<DataTable> GetM365BackupReportObjectsByDateAsync(int itemId, DateTime date, int? result)
		{
			var result2 = await SendPostRequestAsync<DataTable, object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetM365BackupReportObjectsByDate"), new
			{
				itemId = itemId,
				date = date,
				result = result,
			});

			if (!result2.IsSuccess)
				throw result2.GetException();

			return result2.Data;
		}

		/// <summary>
		/// Takes no arguments but still sends an empty anonymous object as the POST body. This call
		/// exists only in blocking form, going through RunSync like the other sync methods.
		/// </summary>
		public MicrosoftProduct[] GetMicrosoftProducts()
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<MicrosoftProduct[], object>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetMicrosoftProducts"), new
			{
			}));

			// Same failure path as every other call here: a false IsSuccess turns into the
			// envelope's exception rather than an empty array.
			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}
	}
}
