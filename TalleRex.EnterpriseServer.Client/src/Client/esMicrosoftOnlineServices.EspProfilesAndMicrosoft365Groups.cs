/*
 * Wraps server operations for enrollment status page (ESP) profiles and Microsoft 365 groups,
 * giving each operation a blocking method and an asynchronous method. Each method builds its
 * endpoint address from a fixed "esMicrosoftOnlineServices/..." path with EnviromentHelper.GetUri
 * and posts its arguments as the request body through the proxy's SendPostRequestAsync. It then
 * throws result.GetException() when result.IsSuccess is false, and otherwise returns result.Data
 * if the operation has a return type. The methods shown keep no state of their own and impose no
 * call order, so any sequencing such as deploying before assigning is left to the server and the
 * callers.
 */
using System;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;
using System.Xml.Serialization;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Intune;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Base.BaseProxy;
using System.Net.Http;


namespace TalleRex.EnterpriseServer.Client
{
	public partial class esMicrosoftOnlineServices : ServiceProxy
	{


		/// <summary>
		/// Blocking form. It uses the single-type-argument SendPostRequestAsync overload, whose
		/// type argument is the payload type (int here). That is why no Data is read and nothing is
		/// returned.
		/// </summary>
		public void DeleteEspProfile(int id)
		{
			// AsyncHelpers.RunSync blocks the calling thread until the posted request completes.
			// Callers that can await should prefer DeleteEspProfileAsync.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteEspProfile"), id));
			// A failed request surfaces as an exception rather than a return value, so a caller
			// that sees this method return knows the server reported success.
			if (!result.IsSuccess) { throw result.GetException(); }
		}
		/// <summary>
		/// Async twin of DeleteEspProfile, with the same endpoint path and the same bare int body.
		/// A change to either path string has to be made in both methods, or the two forms will
		/// call different endpoints.
		/// </summary>
		public async Task DeleteEspProfileAsync(int id)
		{
			var result = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteEspProfile"), id);
			if (!result.IsSuccess) { throw result.GetException(); }
		}

		/// <summary>
		/// Sends only the profile id; nothing is read back. Callers that need the profile's state
		/// after the reset have to fetch it separately.
		/// </summary>
		public void ResetEspProfileToDefault(int id)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ResetEspProfileToDefault"), id));
			if (!result.IsSuccess) { throw result.GetException(); }
		}
		public async Task ResetEspProfileToDefaultAsync(int id)
		{
			var result = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ResetEspProfileToDefault"), id);
			if (!result.IsSuccess) { throw result.GetException(); }
		}

		/// <summary>
		/// Same pattern as the delete and reset methods: the id is the whole body, and the outcome
		/// is reported only through the success check.
		/// </summary>
		public void SetDefaultEspProfile(int id)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetDefaultEspProfile"), id));
			if (!result.IsSuccess) { throw result.GetException(); }
		}
		public async Task SetDefaultEspProfileAsync(int id)
		{
			var result = await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/SetDefaultEspProfile"), id);
			if (!result.IsSuccess) { throw result.GetException(); }
		}

		/// <summary>
		/// Posts the pair (orgItemId, espProfileId) and returns the IntuneEspOrganizationProfile
		/// the server sends back. The first type argument is the expected result type and the
		/// second is the payload type.
		/// </summary>
		public IntuneEspOrganizationProfile DeployEspProfile(int orgItemId, int espProfileId)
		{
			// The tuple's element order and types define the body sent, so reordering orgItemId
			// and espProfileId here changes the request. The async twin builds the identical
			// tuple.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<IntuneEspOrganizationProfile, (int orgItemId, int espProfileId)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeployEspProfile"), (orgItemId, espProfileId)));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}
		/// <summary>
		/// Returns result.Data unchanged. Whether it can be null on success depends on the server,
		/// so callers should not assume a non-null profile.
		/// </summary>
		public async Task<IntuneEspOrganizationProfile> DeployEspProfileAsync(int orgItemId, int espProfileId)
		{
			var result = await SendPostRequestAsync<IntuneEspOrganizationProfile, (int orgItemId, int espProfileId)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeployEspProfile"), (orgItemId, espProfileId));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Takes espOrgProfileId, not the espProfileId parameter that DeployEspProfile accepts. The
		/// two ids fill different tuple slots and are not interchangeable.
		/// </summary>
		public void UndeployEspProfile(int orgItemId, int espOrgProfileId)
		{
			// Void variant with a two-int tuple body. Only the success flag is checked; no data
			// comes back.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<(int orgItemId, int espOrgProfileId)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UndeployEspProfile"), (orgItemId, espOrgProfileId)));
			if (!result.IsSuccess) { throw result.GetException(); }
		}
		public async Task UndeployEspProfileAsync(int orgItemId, int espOrgProfileId)
		{
			var result = await SendPostRequestAsync<(int orgItemId, int espOrgProfileId)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/UndeployEspProfile"), (orgItemId, espOrgProfileId));
			if (!result.IsSuccess) { throw result.GetException(); }
		}

		/// <summary>
		/// Body is (orgItemId, espOrgProfileId, groupId), where groupId is a string passed through
		/// as-is without any check on this side. The created IntuneEspProfileAssignment is returned
		/// from result.Data.
		/// </summary>
		public IntuneEspProfileAssignment CreateEspAssignment(int orgItemId, int espOrgProfileId, string groupId)
		{
			// Blocks on the request like the other synchronous wrappers. The async form sends the
			// same three-element tuple to the same path.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<IntuneEspProfileAssignment, (int orgItemId, int espOrgProfileId, string groupId)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateEspAssignment"), (orgItemId, espOrgProfileId, groupId)));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}
		public async Task<IntuneEspProfileAssignment> CreateEspAssignmentAsync(int orgItemId, int espOrgProfileId, string groupId)
		{
			var result = await SendPostRequestAsync<IntuneEspProfileAssignment, (int orgItemId, int espOrgProfileId, string groupId)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/CreateEspAssignment"), (orgItemId, espOrgProfileId, groupId));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// All three ids travel in one tuple. A wrong assignmentId is reported only by the server,
		/// through the thrown exception.
		/// </summary>
		public void DeleteEspAssignment(int orgItemId, int espOrgProfileId, int assignmentId)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<(int orgItemId, int espOrgProfileId, int assignmentId)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteEspAssignment"), (orgItemId, espOrgProfileId, assignmentId)));
			if (!result.IsSuccess) { throw result.GetException(); }
		}
		public async Task DeleteEspAssignmentAsync(int orgItemId, int espOrgProfileId, int assignmentId)
		{
			var result = await SendPostRequestAsync<(int orgItemId, int espOrgProfileId, int assignmentId)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/DeleteEspAssignment"), (orgItemId, espOrgProfileId, assignmentId));
			if (!result.IsSuccess) { throw result.GetException(); }
		}

		/// <summary>
		/// Reads the ESP pages for one organization item by sending the bare orgItemId. The result
		/// is the array taken from result.Data.
		/// </summary>
		public IntuneEnrollmentStatusPage[] GetEnrollmentStatusPages(int orgItemId)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<IntuneEnrollmentStatusPage[], int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetEnrollmentStatusPages"), orgItemId));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}
		public async Task<IntuneEnrollmentStatusPage[]> GetEnrollmentStatusPagesAsync(int orgItemId)
		{
			var result = await SendPostRequestAsync<IntuneEnrollmentStatusPage[], int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetEnrollmentStatusPages"), orgItemId);
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Returns OrganizationSecurityGroup entries as the server reports them for the given
		/// itemId. Any filtering of which groups can be imported happens on the server side.
		/// </summary>
		public OrganizationSecurityGroup[] GetO365GroupsForImport(int itemId)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationSecurityGroup[], int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365GroupsForImport"), itemId));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}
		public async Task<OrganizationSecurityGroup[]> GetO365GroupsForImportAsync(int itemId)
		{
			var result = await SendPostRequestAsync<OrganizationSecurityGroup[], int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365GroupsForImport"), itemId);
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Posts the item, the accounts to import and a locationId as one tuple.
		/// </summary>
		public IntResult ImportO365Groups(int itemId, ExchangeAccount[] accounts, int locationId)
		{
			// Only the request's own success flag is checked here. The IntResult in result.Data is
			// returned unexamined, so callers must inspect it themselves.
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<IntResult, (int itemId, ExchangeAccount[] accounts, int locationId)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ImportO365Groups"), (itemId, accounts, locationId)));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}
		public async Task<IntResult> ImportO365GroupsAsync(int itemId, ExchangeAccount[] accounts, int locationId)
		{
			var result = await SendPostRequestAsync<IntResult, (int itemId, ExchangeAccount[] accounts, int locationId)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/ImportO365Groups"), (itemId, accounts, locationId));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// memberAccountIdentitiesOverride defaults to null. When it is omitted, the fifth tuple
		/// element is still sent, holding null.
		/// </summary>
		public ResultObject SyncGroupWithO365(int itemId, int accountId, ExchangeAccount[] usersToDelete, ExchangeAccount[] guestUsers, string[] memberAccountIdentitiesOverride = default)
		{
			// The five values go into the tuple in the parameter order. usersToDelete and
			// guestUsers are separate slots, so swapping the two arguments would send the lists in
			// the wrong roles.
			var result = AsyncHelpers.RunSync(() =>
				SendPostRequestAsync<ResultObject, (int itemId, int accountId, ExchangeAccount[] usersToDelete, ExchangeAccount[] guestUsers, string[] memberAccountIdentitiesOverride)>(
					EnviromentHelper.GetUri("esMicrosoftOnlineServices/SyncGroupWithO365"),
					(
						itemId,
						accountId,
						usersToDelete,
						guestUsers,
						memberAccountIdentitiesOverride
					)
				)
			);

			// As with ImportO365Groups, the returned ResultObject is not examined here. A
			// server-side outcome carried inside it reaches the caller only through result.Data.
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}
		/// <summary>
		/// Mirrors SyncGroupWithO365 step for step, including the null default for the override
		/// array.
		/// </summary>
		public async Task<ResultObject> SyncGroupWithO365Async(int itemId, int accountId, ExchangeAccount[] usersToDelete, ExchangeAccount[] guestUsers, string[] memberAccountIdentitiesOverride = default)
		{
			var result = await SendPostRequestAsync<ResultObject, (int itemId, int accountId, ExchangeAccount[] usersToDelete, ExchangeAccount[] guestUsers, string[] memberAccountIdentitiesOverride)>(
				EnviromentHelper.GetUri("esMicrosoftOnlineServices/SyncGroupWithO365"),
				(
					itemId,
					accountId,
					usersToDelete,
					guestUsers,
					memberAccountIdentitiesOverride
				)
			);

			if (!result.IsSuccess) { throw result.GetException(); }

			return result.Data;
		}

		/// <summary>
		/// Differs from GetAllMicrosoft365GroupsFromAzure only in the endpoint path. The payload
		/// (itemId) and return type are identical.
		/// </summary>
		public Microsoft365Group[] GetAllMicrosoft365Groups(int itemId)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<Microsoft365Group[], int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAllMicrosoft365Groups"), itemId));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}
		public async Task<Microsoft365Group[]> GetAllMicrosoft365GroupsAsync(int itemId)
		{
			var result = await SendPostRequestAsync<Microsoft365Group[], int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAllMicrosoft365Groups"), itemId);
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Same shape as GetAllMicrosoft365Groups but posts to the "FromAzure" path, so a mix-up
		/// between the two can't be caught by the compiler.
		/// </summary>
		public Microsoft365Group[] GetAllMicrosoft365GroupsFromAzure(int itemId)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<Microsoft365Group[], int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAllMicrosoft365GroupsFromAzure"), itemId));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}
		public async Task<Microsoft365Group[]> GetAllMicrosoft365GroupsFromAzureAsync(int itemId)
		{
			var result = await SendPostRequestAsync<Microsoft365Group[], int>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetAllMicrosoft365GroupsFromAzure"), itemId);
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// groupDisplayNameOrId is sent unchanged. Deciding whether it holds a display name or an
		/// id is left to the server.
		/// </summary>
		public Microsoft365Group GetMicrosoft365Group(int itemId, string groupDisplayNameOrId)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<Microsoft365Group, (int itemId, string groupDisplayNameOrId)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetMicrosoft365Group"), (itemId, groupDisplayNameOrId)));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}
		public async Task<Microsoft365Group> GetMicrosoft365GroupAsync(int itemId, string groupDisplayNameOrId)
		{
			var result = await SendPostRequestAsync<Microsoft365Group, (int itemId, string groupDisplayNameOrId)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetMicrosoft365Group"), (itemId, groupDisplayNameOrId));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Sends (itemId, groupId) to a separate endpoint from GetMicrosoft365Group. The returned
		/// group comes from result.Data.
		/// </summary>
		public Microsoft365Group GetMicrosoft365GroupAndRefreshAccount(int itemId, string groupId)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<Microsoft365Group, (int itemId, string groupId)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetMicrosoft365GroupAndRefreshAccount"), (itemId, groupId)));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}
		public async Task<Microsoft365Group> GetMicrosoft365GroupAndRefreshAccountAsync(int itemId, string groupId)
		{
			var result = await SendPostRequestAsync<Microsoft365Group, (int itemId, string groupId)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetMicrosoft365GroupAndRefreshAccount"), (itemId, groupId));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// Returns the group's members as an ExchangeAccount array. An unknown groupId or itemId
		/// surfaces only through the exception thrown on failure.
		/// </summary>
		public ExchangeAccount[] GetGroupMembers(int itemId, string groupId)
		{
			var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeAccount[], (int itemId, string groupId)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetGroupMembers"), (itemId, groupId)));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}
		public async Task<ExchangeAccount[]> GetGroupMembersAsync(int itemId, string groupId)
		{
			var result = await SendPostRequestAsync<ExchangeAccount[], (int itemId, string groupId)>(EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetGroupMembers"), (itemId, groupId));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}


	}
}
