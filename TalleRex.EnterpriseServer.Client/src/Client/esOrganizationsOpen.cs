/*
 * Client proxy for the open side of organization services. It looks up Office 365 settings and
 * makes calls that act on a public link together with the caller's IP address: opening a domain
 * access link, fetching a passwords list as bytes or as a view model, checking whether that list
 * needs authorization, and revealing one password. It is a separate class from esOrganizations
 * with its own "esOrganizationsOpen/" path prefix. It uses the same ServiceProxy pattern: one POST
 * per call, an exception from GetException when IsSuccess is false, and Data returned otherwise.
 * Each operation has a blocking form built on AsyncHelpers.RunSync and an awaitable form that must
 * post the same path and body.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.Providers.Base.HostedSolution;
using System;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
	public class esOrganizationsOpen : ServiceProxy
	{
		public OrganizationO365Settings GetOrganizationO365Settings(Int32 itemId)
		{
			// Only the organization item id is posted, as a bare Int32 rather than a named field.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationO365Settings, Object>(EnviromentHelper.GetUri("esOrganizationsOpen/GetOrganizationO365Settings"), itemId));

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		public async Task<OrganizationO365Settings> GetOrganizationO365SettingsAsync(Int32 itemId)
		{
			var response = await SendPostRequestAsync<OrganizationO365Settings, Object>(EnviromentHelper.GetUri("esOrganizationsOpen/GetOrganizationO365Settings"), itemId);

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		public string PressDomainAccessLink(string publicLink, string ipAddress)
		{
			// The public link and IP address are paired in one body;
			// PressPasswordsListAccessTokenLink and IsPasswordsListRequiresAuthorization post the
			// same two fields under the same names.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, Object>(EnviromentHelper.GetUri("esOrganizationsOpen/PressDomainAccessLink"), new { publicLink = publicLink, ipAddress = ipAddress }));

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		public async Task<string> PressDomainAccessLinkAsync(string publicLink, string ipAddress)
		{
			var response = await SendPostRequestAsync<string, Object>(EnviromentHelper.GetUri("esOrganizationsOpen/PressDomainAccessLink"), new { publicLink = publicLink, ipAddress = ipAddress });

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		public Byte[] PressPasswordsListAccessTokenLink(string publicLink, string ipAddress)
		{
			// The result is the raw byte array from Data, and this client does not interpret or
			// decode it.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Byte[], Object>(EnviromentHelper.GetUri("esOrganizationsOpen/PressPasswordsListAccessTokenLink"), new { publicLink = publicLink, ipAddress = ipAddress }));

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		public async Task<Byte[]> PressPasswordsListAccessTokenLinkAsync(string publicLink, string ipAddress)
		{
			// Awaits SendPostRequestAsync directly instead of going through RunSync, and checks
			// IsSuccess before touching Data, just as the blocking form does.
			var response = await SendPostRequestAsync<Byte[], Object>(EnviromentHelper.GetUri("esOrganizationsOpen/PressPasswordsListAccessTokenLink"), new { publicLink = publicLink, ipAddress = ipAddress });

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		/// <summary>
		/// Gets passwords list
		/// </summary>
		/// <param name="publicLink"></param>
		/// <param name="ipAddress"></param>
		/// <param name="microsoftAuthSessionId">Microsoft OAuth 2.0 session id</param>
		/// <returns>PasswordsListViewModel</returns>
		public PasswordsListViewModel GetPasswordsList(string publicLink, string ipAddress, string microsoftAuthSessionId = null)
		{
			// microsoftAuthSessionId is always placed in the anonymous object, even at its null
			// default; whether a null field reaches the server depends on how SendPostRequestAsync
			// serializes the body.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PasswordsListViewModel, Object>(EnviromentHelper.GetUri("esOrganizationsOpen/GetPasswordsList"), new { publicLink = publicLink, ipAddress = ipAddress, microsoftAuthSessionId = microsoftAuthSessionId }));

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		/// <summary>
		/// Gets passwords list
		/// </summary>
		/// <param name="publicLink"></param>
		/// <param name="ipAddress"></param>
		/// <param name="microsoftAuthSessionId">Microsoft OAuth 2.0 session id</param>
		/// <returns>PasswordsListViewModel</returns>
		public async Task<PasswordsListViewModel> GetPasswordsListAsync(string publicLink, string ipAddress, string microsoftAuthSessionId = null)
		{
			var response = await SendPostRequestAsync<PasswordsListViewModel, Object>(EnviromentHelper.GetUri("esOrganizationsOpen/GetPasswordsList"), new { publicLink = publicLink, ipAddress = ipAddress, microsoftAuthSessionId = microsoftAuthSessionId });

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		/// <summary>
		/// Checks whether passwords list requires authorization
		/// </summary>
		/// <param name="publicLink"></param>
		/// <returns>true - passwords list requires authorization, otherwise - false</returns>
		public bool IsPasswordsListRequiresAuthorization(string publicLink, string ipAddress)
		{
			// Takes the same publicLink and ipAddress as GetPasswordsList but no session id, so it
			// needs nothing beyond the link and the address.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, Object>(EnviromentHelper.GetUri("esOrganizationsOpen/IsPasswordsListRequiresAuthorization"), new { publicLink = publicLink, ipAddress = ipAddress }));

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		/// <summary>
		/// Checks whether passwords list requires authorization
		/// </summary>
		/// <param name="publicLink"></param>
		/// <returns>true - passwords list requires authorization, otherwise - false</returns>
		public async Task<bool> IsPasswordsListRequiresAuthorizationAsync(string publicLink, string ipAddress)
		{
			var response = await SendPostRequestAsync<bool, Object>(EnviromentHelper.GetUri("esOrganizationsOpen/IsPasswordsListRequiresAuthorization"), new { publicLink = publicLink, ipAddress = ipAddress });

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		/// <summary>
		/// Processes show password button
		/// </summary>
		/// <param name="publicLink">Access token link</param>
		/// <param name="passwordAccessTokenId">Password access token id</param>
		/// <param name="ipAddress"></param>
		/// <param name="microsoftAuthSessionId">Microsoft OAuth 2.0 session id</param>
		/// <returns>Password</returns>
		public string PressShowPasswordButtonAccessTokenLink(string publicLink, int passwordAccessTokenId, string ipAddress, string microsoftAuthSessionId = null)
		{
			// passwordAccessTokenId is an int sent next to the link, the IP address and the
			// optional session id, and the string in Data is handed back as is.
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, Object>(EnviromentHelper.GetUri("esOrganizationsOpen/PressShowPasswordButtonAccessTokenLink"), new { publicLink = publicLink, passwordAccessTokenId = passwordAccessTokenId, ipAddress = ipAddress, microsoftAuthSessionId = microsoftAuthSessionId }));

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}

		/// <summary>
		/// Processes show password button
		/// </summary>
		/// <param name="publicLink">Access token link</param>
		/// <param name="passwordAccessTokenId">Password access token id</param>
		/// <param name="ipAddress"></param>
		/// <param name="microsoftAuthSessionId">Microsoft OAuth 2.0 session id</param>
		/// <returns>Password</returns>
		public async Task<string> PressShowPasswordButtonAccessTokenLinkAsync(string publicLink, int passwordAccessTokenId, string ipAddress, string microsoftAuthSessionId = null)
		{
			// Posts the same four-field object as the blocking form above, so a field renamed in
			// one must be renamed in the other.
			var response = await SendPostRequestAsync<string, Object>(EnviromentHelper.GetUri("esOrganizationsOpen/PressShowPasswordButtonAccessTokenLink"), new { publicLink = publicLink, passwordAccessTokenId = passwordAccessTokenId, ipAddress = ipAddress, microsoftAuthSessionId = microsoftAuthSessionId });

			if (!response.IsSuccess)
			{
				throw response.GetException();
			}

			return response.Data;
		}
	}
}
