/*
 * Handles an organization's Google Domain Shared Contacts sync. It obtains and checks OAuth
 * tokens, stores client secrets and refresh tokens in a vault, and deletes shared contacts by
 * email. Each Google operation reads the organization's general settings through the deferred
 * organization controller. Those settings hold the client id, secret, refresh token, directory
 * name and sync domains. Contact removal calls the token check first, so both open their own
 * task-manager tasks. The token check, token retrieval and contact removal log exceptions to the
 * task and return false, null or nothing instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Contacts;
using TalleRex.Base.Common;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.GoogleApi;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.GoogleApi;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.Google;

public class GoogleController : IGoogleController
{
	private readonly ITaskManager _taskManager;

	private readonly Defer<IOrganizationController> _organizationController;

	private readonly Defer<IPasswordsController> _passwordsController;

	public GoogleController(ITaskManager taskManager, Defer<IOrganizationController> organizationController, Defer<IPasswordsController> passwordsController)
	{
		_taskManager = taskManager;
		_organizationController = organizationController;
		_passwordsController = passwordsController;
	}

	/// <summary>
	/// Returns true only when the organization exists, its settings exist with sync enabled, the
	/// client id, secret and refresh token are all non-blank, and the API client accepts the
	/// refresh token. Any exception is logged and gives false.
	/// </summary>
	public bool VerifyOrgGoogleDomainSharedContactsSyncClientRefreshToken(int itemId)
	{
		using (_taskManager.StartTask("GOOGLE", "VERIFY_ORG_GOOGLE_DOMAIN_SHARED_CONTACTS_SYNC_REFRESH_TOKEN"))
		{
			_taskManager.WriteParameter("OrgId", itemId);
			try
			{
				// A missing organization returns false without writing a message, unlike the later
				// checks.
				if (_organizationController.Value.GetOrganization(itemId) == null)
				{
					return false;
				}
				OrganizationGeneralSettings settings = _organizationController.Value.GetOrganizationGeneralSettings(itemId, true);
				if (settings == null)
				{
					_taskManager.Write($"General settings doesn't exists for organization id:{itemId}.");
					return false;
				}
				if (!settings.GoogleDomainSharedContactsSyncEnabled)
				{
					_taskManager.Write($"'Google Domain Shared Contacts Sync' option disabled for organization id:{itemId}.");
					return false;
				}
				if (string.IsNullOrWhiteSpace(settings.GoogleDomainSharedContactsSyncClientId) || string.IsNullOrWhiteSpace(settings.GoogleDomainSharedContactsSyncClientSecret) || string.IsNullOrWhiteSpace(settings.GoogleDomainSharedContactsSyncClientRefreshToken))
				{
					_taskManager.WriteWarning("One or all required parameters for authentication is empty: 'ClientId', 'ClientSecret' or 'RefreshToken'.");
					return false;
				}
				GoogleApiClientBase apiClient = new GoogleApiClientBase(settings.GoogleDomainSharedContactsSyncClientId, settings.GoogleDomainSharedContactsSyncClientSecret, settings.GoogleDomainSharedContactsSyncClientRefreshToken);
				return apiClient.VerifyRefreshToken();
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex);
				return false;
			}
		}
	}

	/// <summary>
	/// Exchanges an authorization code using the client id and secret stored in the organization's
	/// settings, then saves the returned refresh token back into those settings. It opens no task
	/// and has no catch, so errors from reading or updating settings reach the caller.
	/// </summary>
	public bool CompleteAuthorization(int itemId, string[] scopes, string authCode, string redirectUri)
	{
		OrganizationGeneralSettings settings = _organizationController.Value.GetOrganizationGeneralSettings(itemId, true);
		if (settings == null)
		{
			return false;
		}
		GoogleApiAccessToken accessToken = RetrieveGoogleApiAccessToken(itemId, settings.GoogleDomainSharedContactsSyncClientId, settings.GoogleDomainSharedContactsSyncClientSecret, scopes, authCode, redirectUri);
		// RetrieveGoogleApiAccessToken yields null unless both tokens are non-blank, so this
		// mostly catches a null result; the settings stay unchanged then.
		if (string.IsNullOrWhiteSpace(accessToken?.RefreshToken))
		{
			return false;
		}
		settings.GoogleDomainSharedContactsSyncClientRefreshToken = accessToken.RefreshToken;
		_organizationController.Value.UpdateOrganizationGeneralSettings(itemId, settings);
		return true;
	}

	/// <summary>
	/// Returns null when the organization is missing, when the response lacks an access or refresh
	/// token, or when the exchange throws; the exception is logged, not rethrown.
	/// </summary>
	public GoogleApiAccessToken RetrieveGoogleApiAccessToken(int itemId, string clientId, string clientSecret, string[] scopes, string authCode, string redirectUri)
	{
		using (_taskManager.StartTask("GOOGLE", "RETRIEVE_GOOGLE_API_ACCESS_TOKEN"))
		{
			_taskManager.WriteParameter("OrgId", itemId);
			GoogleApiAccessToken result = null;
			try
			{
				if (_organizationController.Value.GetOrganization(itemId) == null)
				{
					return result;
				}
				TokenResponse response = GoogleApiOAuthUtils.GetAccessToken(clientId, clientSecret, scopes, authCode, redirectUri);
				if (response != null && !string.IsNullOrWhiteSpace(response.AccessToken) && !string.IsNullOrWhiteSpace(response.RefreshToken))
				{
					result = new GoogleApiAccessToken
					{
						IdToken = response.IdToken,
						AccessToken = response.AccessToken,
						RefreshToken = response.RefreshToken
					};
				}
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex);
			}
			return result;
		}
	}

	/// <summary>
	/// Reads from the vault under a key built from itemId and clientId; if the delegate never
	/// assigns result, the empty string is returned.
	/// </summary>
	public string GetGoogleClientSecret(int itemId, string clientId)
	{
		string result = string.Empty;
		_taskManager.RunActionInsideTask("GOOGLE", "GetGoogleClientSecret", delegate
		{
			_taskManager.WriteParameter("orgId", itemId);
			string vaultKey = GetGoogleClientSecretKeyForVault(itemId, clientId);
			result = _passwordsController.Value.GetValueFromVaultByKey(vaultKey);
		}, false);
		return result;
	}

	public string GetGoogleClientRefreshToken(int itemId, string clientId)
	{
		string result = string.Empty;
		_taskManager.RunActionInsideTask("GOOGLE", "GetGoogleClientRefreshToken", delegate
		{
			_taskManager.WriteParameter("orgId", itemId);
			string vaultKey = GetGoogleClientRefreshTokenKeyForVault(itemId, clientId);
			result = _passwordsController.Value.GetValueFromVaultByKey(vaultKey);
		}, false);
		return result;
	}

	/// <summary>
	/// Writes under the same key GetGoogleClientSecret reads, so the same itemId and clientId find
	/// the saved secret.
	/// </summary>
	public void SaveGoogleClientSecret(int itemId, string clientId, string clientSecret)
	{
		_taskManager.RunActionInsideTask("GOOGLE", "SaveGoogleClientSecret", delegate
		{
			_taskManager.WriteParameter("orgId", itemId);
			string vaultKey = GetGoogleClientSecretKeyForVault(itemId, clientId);
			_passwordsController.Value.SaveValueToVaultByKey(vaultKey, clientSecret);
		}, false);
	}

	public void SaveGoogleClientRefreshToken(int itemId, string clientId, string refreshToken)
	{
		_taskManager.RunActionInsideTask("GOOGLE", "SaveGoogleClientRefreshToken", delegate
		{
			_taskManager.WriteParameter("orgId", itemId);
			string vaultKey = GetGoogleClientRefreshTokenKeyForVault(itemId, clientId);
			_passwordsController.Value.SaveValueToVaultByKey(vaultKey, refreshToken);
		}, false);
	}

	/// <summary>
	/// Strips '.', ',', ' ', '_', '&amp;' and '-' from clientId: orgId 7 and clientId "ab.c_d-1"
	/// give "GoogleApi-ClientSecret-7-abcd1". A null clientId throws.
	/// </summary>
	private string GetGoogleClientSecretKeyForVault(int orgId, string clientId)
	{
		return $"GoogleApi-ClientSecret-{orgId}-{clientId.Replace(".", "").Replace(",", "").Replace(" ", "").Replace("_", "")
			.Replace("&", "")
			.Replace("-", "")}";
	}

	/// <summary>
	/// Same stripping with a RefreshToken prefix, so a client's secret and refresh token never
	/// share a key.
	/// </summary>
	private string GetGoogleClientRefreshTokenKeyForVault(int orgId, string clientId)
	{
		return $"GoogleApi-RefreshToken-{orgId}-{clientId.Replace(".", "").Replace(",", "").Replace(" ", "").Replace("_", "")
			.Replace("&", "")
			.Replace("-", "")}";
	}

	/// <summary>
	/// Deletes every shared contact in the configured directory whose primary email equals
	/// primaryEmailAddress, ignoring case. It returns quietly on an empty address or a missing
	/// organization, and with a warning when the directory name, sync domains, domain match or
	/// token check fails.
	/// </summary>
	public void RemoveGoogleDomainSharedContactByEmailAddress(int itemId, string primaryEmailAddress)
	{
		using (_taskManager.StartTask("GOOGLE", "REMOVE_DOMAIN_SHARED_CONTACT_BY_EMAIL_ADDRESS"))
		{
			_taskManager.WriteParameter("OrgId", itemId);
			_taskManager.WriteParameter("PrimaryEmailAddress", primaryEmailAddress);
			try
			{
				if (string.IsNullOrEmpty(primaryEmailAddress))
				{
					return;
				}
				if (_organizationController.Value.GetOrganization(itemId) == null)
				{
					return;
				}
				OrganizationGeneralSettings settings = _organizationController.Value.GetOrganizationGeneralSettings(itemId, true);
				if (settings == null)
				{
					_taskManager.Write($"General settings doesn't exists for organization id:{itemId}.");
					return;
				}
				if (string.IsNullOrWhiteSpace(settings.GoogleDomainSharedContactsSyncClientDirectoryName))
				{
					_taskManager.WriteWarning("'DirectoryName' are required to be setup for Synchronization");
					return;
				}
				List<string> syncDomains = GoogleDomainSharedContactsHelper.GetSyncDomainsSettings(settings);
				if (syncDomains == null || !syncDomains.Any())
				{
					_taskManager.WriteWarning("'Sync Domains' are required to be setup for Synchronization");
					return;
				}
				if (!syncDomains.Any((string d) => primaryEmailAddress.Trim().EndsWith("@" + d, StringComparison.InvariantCultureIgnoreCase)))
				{
					_taskManager.WriteWarning("Sync domains setting doesn't match with email address.");
					return;
				}
				// This opens its own task and reloads the settings before checking the token.
				if (!VerifyOrgGoogleDomainSharedContactsSyncClientRefreshToken(itemId))
				{
					_taskManager.WriteWarning("Cannot verify google api refresh token");
					return;
				}
				GoogleApiClientDomainSharedContacts contactsApiClient = new GoogleApiClientDomainSharedContacts(settings.GoogleDomainSharedContactsSyncClientId, settings.GoogleDomainSharedContactsSyncClientSecret, settings.GoogleDomainSharedContactsSyncClientRefreshToken, _taskManager);
				// Contacts with no primary email or a blank address are skipped before comparing.
				List<Contact> contactsToRemove = (from s in contactsApiClient.GetContacts(settings.GoogleDomainSharedContactsSyncClientDirectoryName)
					where s.PrimaryEmail != null && !string.IsNullOrWhiteSpace(s.PrimaryEmail.Address) && s.PrimaryEmail.Address.EqualsCI(primaryEmailAddress)
					select s).ToList();
				if (contactsToRemove.Any())
				{
					_taskManager.Write($"{contactsToRemove.Count} records found for primary email address:{primaryEmailAddress}. Start removing...");
					foreach (Contact contactsToRemoveItem in contactsToRemove)
					{
						// Each deletion goes through Utils.RepeatingRunAttempts(5, 3000) rather
						// than a single call. An exception escaping it ends the loop and is logged
						// below, leaving later contacts undeleted.
						Utils.RepeatingRunAttempts(5, 3000, delegate
						{
							contactsApiClient.DeleteContact(contactsToRemoveItem);
						});
					}
				}
			}
			catch (Exception ex)
			{
				_taskManager.WriteError(ex);
			}
		}
	}
}
