/*
 * Client-side wrappers that pass user verification calls to the enterprise server over HTTP POST.
 * They cover PIN codes sent by SMS, verification records, notification emails, access token
 * removal, Verified ID presentation requests and their status, and a lookup of migration
 * destination users. Every method builds its endpoint from the "esOrganizations/" prefix and its
 * own name through EnviromentHelper.GetUri. It posts one body with SendPostRequestAsync from
 * ServiceProxy and throws the exception from GetException when IsSuccess is false. Most operations
 * come as a pair, with the blocking form running the same request through AsyncHelpers.RunSync, so
 * a change to a path or body must be made in both.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;
using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
	public partial class esOrganizations : ServiceProxy
	{
		/// <summary>
		/// Posts the Guid itself as the whole body rather than wrapping it in a named field; this
		/// class defines only an awaitable form of this call.
		/// </summary>
		public async Task<ResultObject> SendUserVerificationPinCodeSmsAsync(Guid token)
		{
			var response = await SendPostRequestAsync<ResultObject, Object>(EnviromentHelper.GetUri("esOrganizations/SendUserVerificationPinCodeSms"), token);

			// A failed response never reaches the caller: the exception built by GetException is
			// thrown instead, so callers see Data only from successful calls.
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		public bool CheckUserVerificationPinCode(Guid token, string code)
		{
			// The token and the entered code travel together in one anonymous object, and the bool
			// in Data is passed straight back with no further check on the client.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, Object>(EnviromentHelper.GetUri("esOrganizations/CheckUserVerificationPinCode"), new { token = token, code = code }));

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		public async Task<bool> CheckUserVerificationPinCodeAsync(Guid token, string code)
		{
			var response = await SendPostRequestAsync<bool, Object>(EnviromentHelper.GetUri("esOrganizations/CheckUserVerificationPinCode"), new { token = token, code = code });

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		public void CreateUserVerification(Guid token, UserVerificationMethod verificationMethod, UserVerificationStatus status)
		{
			// Uses the SendPostRequestAsync overload with no result type, so only IsSuccess is
			// read and nothing is returned; the method and status enums go next to the token in
			// one object.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/CreateUserVerification"), new { token = token, verificationMethod = verificationMethod, status = status }));

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
		}

		public async Task CreateUserVerificationAsync(Guid token, UserVerificationMethod verificationMethod, UserVerificationStatus status)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/CreateUserVerification"), new { token = token, verificationMethod = verificationMethod, status = status });

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
		}

		public void SendUserVerificationNotificationEmail(Guid accessTokenId, bool isSuccess)
		{
			// Both values go in one body, and isSuccess is forwarded as given without any
			// branching on it here.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SendUserVerificationNotificationEmail"), new { accessTokenId = accessTokenId, isSuccess = isSuccess }));

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
		}

		public async Task SendUserVerificationNotificationEmailAsync(Guid accessTokenId, bool isSuccess)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SendUserVerificationNotificationEmail"), new { accessTokenId = accessTokenId, isSuccess = isSuccess });

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
		}

		public void DeleteUserVerificationAccessToken(Guid accessToken)
		{
			// The bare Guid is the body, as in the SMS call, and this path must stay equal to the
			// one in DeleteUserVerificationAccessTokenAsync.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/DeleteUserVerificationAccessToken"), accessToken));

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
		}

		public async Task DeleteUserVerificationAccessTokenAsync(Guid accessToken)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/DeleteUserVerificationAccessToken"), accessToken);

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
		}

		public VerifiedIdPresentationInfo CreateVerifiedIdPresentationRequest(Guid token)
		{
			// The create and status calls both take only the token and both return
			// VerifiedIdPresentationInfo, differing just in the endpoint name, so swapping the two
			// paths would still compile and run.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<VerifiedIdPresentationInfo, Object>(EnviromentHelper.GetUri("esOrganizations/CreateVerifiedIdPresentationRequest"), token));

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		public async Task<VerifiedIdPresentationInfo> CreateVerifiedIdPresentationRequestAsync(Guid token)
		{
			var response = await SendPostRequestAsync<VerifiedIdPresentationInfo, Object>(EnviromentHelper.GetUri("esOrganizations/CreateVerifiedIdPresentationRequest"), token);

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		public VerifiedIdPresentationInfo GetVerifiedIdPresentationStatus(Guid token)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<VerifiedIdPresentationInfo, Object>(EnviromentHelper.GetUri("esOrganizations/GetVerifiedIdPresentationStatus"), token));

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		public async Task<VerifiedIdPresentationInfo> GetVerifiedIdPresentationStatusAsync(Guid token)
		{
			var response = await SendPostRequestAsync<VerifiedIdPresentationInfo, Object>(EnviromentHelper.GetUri("esOrganizations/GetVerifiedIdPresentationStatus"), token);

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		public bool IsVerifiedIdAllowedForToken(Guid token)
		{
			// Sends the same bare token as the Verified ID calls above and returns the server's
			// bool unchanged.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, Object>(EnviromentHelper.GetUri("esOrganizations/IsVerifiedIdAllowedForToken"), token));

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		public async Task<bool> IsVerifiedIdAllowedForTokenAsync(Guid token)
		{
			var response = await SendPostRequestAsync<bool, Object>(EnviromentHelper.GetUri("esOrganizations/IsVerifiedIdAllowedForToken"), token);

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		public OrganizationUser[] GetMigrationDestinationUsers(int orgItemId)
		{
			// orgItemId is an int sent alone as the body, and the array in Data is returned as
			// received, with no copying or filtering here.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationUser[], Object>(EnviromentHelper.GetUri("esOrganizations/GetMigrationDestinationUsers"), orgItemId));

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		public async Task<OrganizationUser[]> GetMigrationDestinationUsersAsync(int orgItemId)
		{
			var response = await SendPostRequestAsync<OrganizationUser[], Object>(EnviromentHelper.GetUri("esOrganizations/GetMigrationDestinationUsers"), orgItemId);

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}
	}
}
