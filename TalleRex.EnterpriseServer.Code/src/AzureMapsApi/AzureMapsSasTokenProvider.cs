using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Azure;
using Azure.Core;
using Azure.Identity;
using Azure.ResourceManager;
using Azure.ResourceManager.Maps;
using Azure.ResourceManager.Maps.Models;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.AzureMapsApi
{
	/// <summary>
	/// Gives the browser SAS tokens for the Azure Maps account in Settings > Policies (Azure
	/// Maps browser access (SAS tokens)). The app registration signs in with its Client secret
	/// and asks Azure Resource Manager for a SAS token signed with the managed identity.
	///
	/// Tokens are cached until 10 minutes before they expire, so the Azure Resource Manager
	/// request is not sent once per browser.
	///
	/// The Tenant ID, Client ID, Client secret and account coordinates are read at every call,
	/// so changing them resets the token cache.
	/// </summary>
	public class AzureMapsSasTokenProvider : IAzureMapsSasTokenProvider
	{
		/// <summary>
		/// Give the token this long to live, then ask for another one.
		/// </summary>
		internal static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(1);

		/// <summary>
		/// Ask for a new token once the cached one has less of this to live.
		/// </summary>
		internal static readonly TimeSpan RefreshMargin = TimeSpan.FromMinutes(10);

		/// <summary>
		/// Cool down after a failed request, so a failing setup is retried every minute,
		/// not on every render of every map in the product.
		/// </summary>
		private static readonly TimeSpan FailureBackoff = TimeSpan.FromMinutes(1);

		/// <summary>
		/// Requests per second the SAS token allows.
		/// </summary>
		internal const int MaxRatePerSecond = 200;

		/// <summary>
		/// One retry after a fixed 500 ms gives at most two attempts per client per call, keeping
		/// the time spent under the lock short.
		/// </summary>
		private const int MaxRetries = 1;

		private static readonly TimeSpan NetworkTimeout = TimeSpan.FromSeconds(15);

		private const string LogSource = "IP_GEOLOCATION_API";
		private const string LogTask = "GET_AZURE_MAPS_SAS_TOKEN";

		internal const string SetupPath = "Settings > Policies > System > IP Geolocation Policy > Azure Maps browser access (SAS tokens)";

		private static readonly object Sync = new object();
		private static AzureMapsSasToken _cached;
		private static string _cachedFor;
		private static DateTime _failedUntilUtc = DateTime.MinValue;
		private static string _failedError;
		private static DateTime _notConfiguredLoggedUtc = DateTime.MinValue;

		private static readonly Regex AadErrorCode = new Regex(@"AADSTS\d+", RegexOptions.Compiled);

		private readonly ITaskManager _taskManager;
		private readonly Defer<IUserController> _userController;

		public AzureMapsSasTokenProvider(ITaskManager taskManager, Defer<IUserController> userController)
		{
			ArgumentNullException.ThrowIfNull(taskManager);
			ArgumentNullException.ThrowIfNull(userController);

			_taskManager = taskManager;
			_userController = userController;
		}

		public AzureMapsSasToken GetSasToken()
		{
			SasSettings settings = ReadSettings();
			// ReadSettings returns null when the policy settings are not found, so this message
			// covers that case.
			string problem = settings?.Problem ?? "The Azure Maps SAS settings could not be read.";

			if (settings == null || settings.Problem != null)
			{
				LogNotConfigured(problem);
				return new AzureMapsSasToken
				{
					Error = problem
				};
			}

			// The lock is held across the Azure request, so concurrent callers wait for one
			// request instead of each sending their own. With one retry and a 15-second network
			// timeout, a caller can wait roughly 30 seconds plus the 500 ms delay.
			lock (Sync)
			{
				DateTime now = DateTime.UtcNow;

				// A token is reused only while it has more than RefreshMargin left. With a 1-hour
				// lifetime and a 10-minute margin, a token issued at 12:00 (expiring 13:00) is
				// served until 12:50, and the first call after that asks for a new one.
				if (_cached != null && _cachedFor == settings.CacheKey && _cached.ExpiresOn - now > RefreshMargin)
				{
					// Callers get a copy, so nothing they set on the returned object can change
					// the cached token.
					return Copy(_cached);
				}

				// The backoff applies only while the settings are unchanged, so a fixed setup is
				// tried at once instead of waiting out the minute.
				if (_failedUntilUtc > now && _cachedFor == settings.CacheKey)
				{
					return new AzureMapsSasToken
					{
						Error = _failedError
					};
				}

				// The key is recorded before the request so that a failure's backoff is tied to
				// these settings. If the settings change during the backoff, the key no longer
				// matches, the backoff check is skipped, and a request is sent at once.
				_cachedFor = settings.CacheKey;

				try
				{
					_cached = RequestToken(settings, now);
					_failedUntilUtc = DateTime.MinValue;
					_failedError = null;

					return Copy(_cached);
				}
				catch (Exception ex)
				{
					// A failed refresh drops the old token even if it had time left, so the next
					// success is the only way back to a cached token.
					_cached = null;
					// Example: a failure at 12:00:00 makes every call with the same settings
					// return the stored error until 12:01:00.
					_failedUntilUtc = now + FailureBackoff;
					_failedError = Describe(ex);

					using (_taskManager.StartTask(LogSource, LogTask))
					{
						_taskManager.WriteError(ex, "AzureMapsSasTokenProvider. Could not get an Azure Maps SAS token: " + _failedError);
					}

					return new AzureMapsSasToken
					{
						Error = _failedError
					};
				}
			}
		}

		private static AzureMapsSasToken RequestToken(SasSettings s, DateTime nowUtc)
		{
			var credentialOptions = new ClientSecretCredentialOptions();
			ConfigureRetry(credentialOptions);

			var credential = new ClientSecretCredential(s.TenantId, s.ClientId, s.ClientSecret, credentialOptions);

			var armOptions = new ArmClientOptions();
			ConfigureRetry(armOptions);

			var armClient = new ArmClient(credential, s.SubscriptionId, armOptions);

			ResourceIdentifier accountId = MapsAccountResource.CreateResourceIdentifier(s.SubscriptionId, s.ResourceGroup, s.AccountName);
			MapsAccountResource account = armClient.GetMapsAccountResource(accountId);

			// The small negative offset keeps the token valid when the Maps account's clock runs a
			// little behind the server's.
			DateTime signedStart = nowUtc.AddMinutes(-1);
			// With TokenLifetime at 1 hour, a request at 12:00 signs the token from 11:59 to
			// 13:00. ExpiresOn uses the same expiry, so the cache and Azure agree on it.
			DateTime signedExpiry = nowUtc + TokenLifetime;

			var content = new MapsAccountSasContent(
				MapsSigningKey.ManagedIdentity,
				s.ManagedIdentityPrincipalId,
				MaxRatePerSecond,
				signedStart.ToString("o"),
				signedExpiry.ToString("o"));

			// This call is synchronous and runs under the caller's lock.
			Response<MapsAccountSasToken> token = account.GetSas(content);
			string sasToken = token.Value.AccountSasToken;

			if (string.IsNullOrEmpty(sasToken))
			{
				// An empty token is thrown as an error so it goes through the same backoff and
				// logging as a failed request.
				throw new InvalidOperationException("Azure Maps returned an empty SAS token.");
			}

			return new AzureMapsSasToken
			{
				Token = sasToken,
				ExpiresOn = signedExpiry
			};
		}

		private static void ConfigureRetry(ClientOptions options)
		{
			options.Retry.MaxRetries = MaxRetries;
			options.Retry.NetworkTimeout = NetworkTimeout;
			options.Retry.Delay = TimeSpan.FromMilliseconds(500);
			options.Retry.Mode = RetryMode.Fixed;
		}

		/// <summary>
		/// Turns an exception from Azure into a readable setup hint. Never returns anything
		/// that could contain the Client secret.
		/// </summary>
		internal static string Describe(Exception ex)
		{
			// Unwrap AggregateException chains to reach the exception that carries the status.
			Exception inner = ex;
			// Stops at the first exception that is not an AggregateException, or at an
			// AggregateException with no inner exception. Only that exception is checked for an
			// HTTP status.
			while (inner is AggregateException aggregate && aggregate.InnerException != null)
			{
				inner = aggregate.InnerException;
			}

			if (inner is RequestFailedException rfe)
			{
				switch (rfe.Status)
				{
					case 401:
						return "Azure rejected the sign-in of the app registration (HTTP 401). Check the Tenant ID, Client ID and Client secret in " + SetupPath + ".";

					case 403:
						return "The app registration is not allowed to create SAS tokens for this Maps account (HTTP 403). " +
							"Give it the Azure Maps Contributor role on the Maps account, or on its resource group or subscription (Azure portal > the Maps account > Access control (IAM)). " +
							"A new role assignment can take a few minutes to apply.";

					case 404:
						return "Azure could not find the Maps account (HTTP 404). Check the Subscription ID, Resource group and Account name in " + SetupPath + ".";

					case 400:
						return "Azure refused the SAS token request (HTTP 400, " + (string.IsNullOrEmpty(rfe.ErrorCode) ? "no error code" : rfe.ErrorCode) + "). The usual cause is a Managed identity principal ID that is not a " +
							"managed identity attached to this Maps account, or one that has no Azure Maps Data Reader role. Check it in " + SetupPath + ".";

					case 429:
						return "Azure throttled the SAS token requests (HTTP 429). Try again in a minute.";
				}

				if (rfe.Status >= 500)
				{
					return "Azure Resource Manager is having a problem (HTTP " + rfe.Status + "). Try again in a few minutes.";
				}

				// Every status not matched above, including 1xx–3xx and other 4xx codes, ends up
				// here.
				return "Azure refused the SAS token request (HTTP " + rfe.Status + (string.IsNullOrEmpty(rfe.ErrorCode) ? string.Empty : ", " + rfe.ErrorCode) + "). See the audit log for details.";
			}

			// The credential sign-in fails with its own exception types; the MSAL one is matched by name.
			for (Exception current = ex; current != null; current = current.InnerException)
			{
				// Sign-in failures are checked before network failures. A sign-in exception that
				// wraps a network exception is therefore reported as a sign-in problem.
				if (current is AuthenticationFailedException || current is CredentialUnavailableException || current.GetType().Name == "MsalServiceException")
				{
					// Only the matched AADSTS code is taken from the message. The rest of the
					// message is not put into the returned text.
					Match aadError = AadErrorCode.Match(current.Message ?? string.Empty);

					return DescribeSignIn(aadError.Success ? aadError.Value : null);
				}
			}

			for (Exception current = ex; current != null; current = current.InnerException)
			{
				// OperationCanceledException covers timeouts that surface as cancellation rather
				// than TimeoutException.
				if (current is HttpRequestException || current is SocketException || current is TimeoutException || current is OperationCanceledException)
				{
					return "The Enterprise Server could not reach Azure (login.microsoftonline.com and management.azure.com, port 443): " + current.GetType().Name +
						". Check the outbound firewall and proxy settings of the Enterprise Server.";
				}
			}

			// Only the exception type is shown, never its message.
			return "Getting the SAS token failed (" + inner.GetType().Name + "). See the audit log for details.";
		}

		private static string DescribeSignIn(string aadCode)
		{
			// With no code, the prefix has no parentheses, and the default hint below is used.
			string prefix = "The app registration could not sign in to Azure" + (aadCode == null ? string.Empty : " (" + aadCode + ")") + ". ";

			switch (aadCode)
			{
				case "AADSTS7000215":
					return prefix + "The Client secret is wrong: paste the secret Value (not the Secret ID) in " + SetupPath + ".";

				case "AADSTS7000222":
					return prefix + "The Client secret has expired. Create a new secret on the app registration and save it in " + SetupPath + ".";

				case "AADSTS700016":
					return prefix + "The Client ID is not an application in this tenant. Check the Client ID and Tenant ID in " + SetupPath + ".";

				case "AADSTS90002":
				case "AADSTS900023":
					return prefix + "The Tenant ID is wrong. Check it in " + SetupPath + ".";

				default:
					return prefix + "Check the Tenant ID, Client ID and Client secret in " + SetupPath + ". See the audit log for details.";
			}
		}

		private void LogNotConfigured(string problem)
		{
			lock (Sync)
			{
				DateTime now = DateTime.UtcNow;

				// The warning is written at most once every 10 minutes. The initial
				// DateTime.MinValue lets the first call log.
				if (now - _notConfiguredLoggedUtc < TimeSpan.FromMinutes(10))
				{
					return;
				}

				_notConfiguredLoggedUtc = now;
			}

			// Logging is done after the lock is released, so a slow log write does not block token
			// requests.
			using (_taskManager.StartTask(LogSource, LogTask))
			{
				_taskManager.WriteWarning("AzureMapsSasTokenProvider. Maps cannot be shown: {0}", problem);
			}
		}

		private SasSettings ReadSettings()
		{
			UserSettings us = _userController.Value.GetUserSettingsBehalfOfUserWithCache(1, UserSettings.IP_GEOLOCATION_POLICY);

			if (us == null)
			{
				return null;
			}

			return new SasSettings
			{
				TenantId = Trimmed(us[UserSettings.IP_GEOLOCATION_POLICY_AZURE_MAPS_SAS_TENANT_ID]),
				ClientId = Trimmed(us[UserSettings.IP_GEOLOCATION_POLICY_AZURE_MAPS_SAS_CLIENT_ID]),
				ClientSecret = Trimmed(us[UserSettings.IP_GEOLOCATION_POLICY_AZURE_MAPS_SAS_CLIENT_SECRET]),
				SubscriptionId = Trimmed(us[UserSettings.IP_GEOLOCATION_POLICY_AZURE_MAPS_SUBSCRIPTION_ID]),
				ResourceGroup = Trimmed(us[UserSettings.IP_GEOLOCATION_POLICY_AZURE_MAPS_RESOURCE_GROUP]),
				AccountName = Trimmed(us[UserSettings.IP_GEOLOCATION_POLICY_AZURE_MAPS_ACCOUNT_NAME]),
				ManagedIdentityPrincipalId = Trimmed(us[UserSettings.IP_GEOLOCATION_POLICY_AZURE_MAPS_MANAGED_IDENTITY_PRINCIPAL_ID])
			};
		}

		private static string Trimmed(string value)
		{
			// Missing settings become empty strings, so the Length checks in Problem never see
			// null.
			return (value ?? string.Empty).Trim();
		}

		private static AzureMapsSasToken Copy(AzureMapsSasToken token)
		{
			return new AzureMapsSasToken
			{
				Token = token.Token,
				ExpiresOn = token.ExpiresOn
			};
		}

		private sealed class SasSettings
		{
			public string TenantId
			{
				get;
				set;
			}

			public string ClientId
			{
				get;
				set;
			}

			public string ClientSecret
			{
				get;
				set;
			}

			public string SubscriptionId
			{
				get;
				set;
			}

			public string ResourceGroup
			{
				get;
				set;
			}

			public string AccountName
			{
				get;
				set;
			}

			public string ManagedIdentityPrincipalId
			{
				get;
				set;
			}

			/// <summary>
			/// Null when everything needed is there. Never includes the Client secret.
			/// </summary>
			public string Problem
			{
				get
				{
					var missing = new List<string>();

					if (SubscriptionId.Length == 0)
					{
						missing.Add("Subscription ID");
					}

					if (ResourceGroup.Length == 0)
					{
						missing.Add("Resource group");
					}

					if (AccountName.Length == 0)
					{
						missing.Add("Account name");
					}

					if (ManagedIdentityPrincipalId.Length == 0)
					{
						missing.Add("Managed identity principal ID");
					}

					if (TenantId.Length == 0)
					{
						missing.Add("Tenant ID");
					}

					if (ClientId.Length == 0)
					{
						missing.Add("Client ID");
					}

					if (ClientSecret.Length == 0)
					{
						missing.Add("Client secret");
					}

					// Seven is the number of fields checked above. All of them empty means the
					// feature is not set up at all, which gets a shorter message than a partial
					// setup.
					if (missing.Count == 7)
					{
						return "Azure Maps is not set up. Fill in the Azure Maps browser access (SAS tokens) fields in " + SetupPath + " to show maps.";
					}

					if (missing.Count > 0)
					{
						return "Azure Maps browser access is not fully set up. Missing: " + string.Join(", ", missing) + ". Fill them in at " + SetupPath + ".";
					}

					// GUID format is checked only after every field is present, so one message
					// reports either the missing fields or the malformed ones, never both.
					var malformed = new List<string>();

					// Resource group, Account name and Client secret are not GUID-checked; only
					// the four ID fields are.
					if (!Guid.TryParse(SubscriptionId, out _))
					{
						malformed.Add("Subscription ID");
					}

					if (!Guid.TryParse(ManagedIdentityPrincipalId, out _))
					{
						malformed.Add("Managed identity principal ID");
					}

					if (!Guid.TryParse(TenantId, out _))
					{
						malformed.Add("Tenant ID");
					}

					if (!Guid.TryParse(ClientId, out _))
					{
						malformed.Add("Client ID");
					}

					if (malformed.Count > 0)
					{
						return "These Azure Maps settings must be GUIDs (like 00000000-0000-0000-0000-000000000000): " + string.Join(", ", malformed) + ". Fix them at " + SetupPath + ".";
					}

					return null;
				}
			}

			/// <summary>
			/// What the token is cached for: a changed Client secret must not keep serving
			/// tokens issued to the old one until they expire.
			/// </summary>
			public string CacheKey => string.Join("|", TenantId, ClientId, ClientSecret, SubscriptionId, ResourceGroup, AccountName, ManagedIdentityPrincipalId);
		}
	}
}
