/*
 * Manages per-tenant certificates and secrets in Azure Key Vault, building a new client for each
 * call from the vault settings read for the given user. Certificate reads go through the secrets
 * cache. On a miss or near expiry, the cache calls a local factory that fetches the vault
 * certificate, creates or renews it when it is missing or inside the expiry window, and returns
 * the value of the certificate's backing secret. Long-running vault operations are waited on by
 * blocking and polling. A 409 conflict on create is handled by recovering the deleted certificate
 * and trying again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading;
using System.Web;
using Azure;
using Azure.Core;
using Azure.Identity;
using Azure.Security.KeyVault.Certificates;
using Azure.Security.KeyVault.Secrets;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices
{
	public class VaultCertificatesController : IVaultCertificatesController
	{
		private readonly ISecretsCache _secretsCache;
		private readonly Defer<IUserController> _userController;

		public VaultCertificatesController(ISecretsCache secretsCache, Defer<IUserController> userController)
		{
			_secretsCache = secretsCache;
			_userController = userController;
		}

		public string GetNotExpiredCertificate(string tenantId, int userId)
		{
			var azurePolicyParameters = new AzurePolicyParameters(userId, _userController.Value);
			// The same day count drives both the renewal check in the vault below and the cache's
			// own expiry check.
			var daysBeforeExpiration = azurePolicyParameters.DaysBeforeTenantCredentialsExpire;

			string CreateCertificateFactory(string tenantIdForCreate)
			{
				var certificateKey = GetCertificateKey(tenantIdForCreate);
				var certificateClient = GetCertificateClient(userId);

				KeyVaultCertificateWithPolicy certificate;
				try
				{
					// Any failure here, including a certificate that does not exist yet, goes to
					// the catch below, which creates the certificate and fetches it again.
					certificate = certificateClient.GetCertificateAsync(certificateKey).Result;

					// A certificate with no ExpiresOn is never renewed here. With 30 days and an
					// expiry 20 days away, the threshold has passed, so the certificate is
					// renewed.
					if (certificate.Properties.ExpiresOn is { } expiresOn && expiresOn.Date.AddDays(-daysBeforeExpiration) <= DateTime.Today)
					{
						CreateOrUpdateCertificate(tenantIdForCreate, userId);
						certificate = certificateClient.GetCertificateAsync(certificateKey).Result;
					}
				}
				catch (Exception)
				{
					CreateOrUpdateCertificate(tenantIdForCreate, userId);
					certificate = certificateClient.GetCertificateAsync(certificateKey).Result;
				}

				// The vault keeps the certificate with its private key as a secret. Its name is
				// read from the secret id, which SecretsCache later decodes as base64 PKCS#12.
				var secretName = ParseSecretName(certificate.SecretId);

				var secret = GetSecretClient(userId).GetSecretAsync(secretName).Result.Value;

				return secret.Value;
			}

			return _secretsCache.GetTenantCertificate(tenantId, daysBeforeExpiration, CreateCertificateFactory);
		}

		public void DeleteCertificate(string tenantId, int userId)
		{
			var certificateKey = GetCertificateKey(tenantId);
			var certificateClient = GetCertificateClient(userId);
			var operation = certificateClient.StartDeleteCertificateAsync(certificateKey).Result;

			// Polls every two seconds with no limit, so a delete that never completes blocks the
			// caller.
			while (!operation.HasCompleted)
			{
				Thread.Sleep(2000);
				operation.UpdateStatus();
			}

			try
			{
				certificateClient.PurgeDeletedCertificate(certificateKey);
			}
			catch
			{
				// If this fails we are not concerned about it.  The only reason for the purge is so when we next try and create our secret it is not in a deleted state.
			}
		}


		public void DeleteSecret(string secretName, int userId)
		{
			var secretClient = GetSecretClient(userId);
			var operation = secretClient.StartDeleteSecret(secretName);

			while (!operation.HasCompleted)
			{
				Thread.Sleep(2000);
				operation.UpdateStatus();
			}
		}

		public IEnumerable<string> GetAllSecrets(int userId)
		{
			// The iterator is deferred, so no client is built until the result is enumerated.
			// Pages are then fetched as enumeration proceeds.
			var allSecrets = GetSecretClient(userId).GetPropertiesOfSecrets();

			foreach (var secret in allSecrets)
			{
				yield return secret.Name;
			}
		}

		public IEnumerable<string> GetAllCertificates(int userId)
		{
			var allCertificates = GetCertificateClient(userId).GetPropertiesOfCertificates();

			foreach (var certificate in allCertificates)
			{
				yield return certificate.Name;
			}
		}

		private void CreateOrUpdateCertificate(string tenantId, int userId)
		{
			try
			{
				CreateOrUpdateCertificateAttempt(tenantId, userId);
			}
			catch (Exception ex)
			{
				// A conflict is detected only by the message text. The deleted certificate is
				// recovered and creation is tried once more; a second failure propagates.
				if (ex.Message.Contains("409 (Conflict)"))
				{
					var certificateKey = GetCertificateKey(tenantId);
					var operation = GetCertificateClient(userId).StartRecoverDeletedCertificate(certificateKey);

					while (!operation.HasCompleted)
					{
						operation.UpdateStatus();
						Thread.Sleep(TimeSpan.FromSeconds(1));
					}

					CreateOrUpdateCertificateAttempt(tenantId, userId);
				}
				else
				{
					throw;
				}
			}
			// The tenant's cache entry is evicted only after creation succeeds, so the next read
			// fetches the new certificate.
			_secretsCache.RemoveTenantCertificate(tenantId);
		}

		private void CreateOrUpdateCertificateAttempt(string tenantId, int userId)
		{
			var certificateKey = GetCertificateKey(tenantId);
			var certificateClient = GetCertificateClient(userId);
			var policy = CertificatePolicy.Default;

			// Exportable lets the private key be read back through the backing secret, which
			// GetNotExpiredCertificate depends on.
			policy.Exportable = true;

			var operation = certificateClient.StartCreateCertificate(certificateKey, policy);

			while (!operation.HasCompleted)
			{
				operation.UpdateStatus();
				Thread.Sleep(TimeSpan.FromSeconds(1));
			}
		}

		private static string ParseSecretName(Uri secretId)
		{
			if (secretId.Segments.Length < 3)
			{
				throw new InvalidOperationException($"The secret \"{secretId}\" does not contain a valid name.");
			}

			return secretId.Segments[2].TrimEnd('/');
		}

		internal static string GetCertificateKey(string tenantId)
		{
			// Lower-cases the tenant id and drops its dashes, so "1A2B-3C" becomes
			// "Certificate-1a2b3c".
			return "Certificate-" + tenantId.ToLower().Replace("-", "");
		}

		private CertificateClient GetCertificateClient(int userId)
		{
			// Settings are read and a new credential is built on every call, so changes to the
			// user's vault settings apply right away.
			var policyParameters = new AzureVaultPolicyParameters(userId, _userController.Value);
			var clientId = policyParameters.ClientId;
			var clientSecret = policyParameters.ClientSecret;
			var tenantId = policyParameters.TenantId;
			var baseUrl = policyParameters.BaseUrl;
			var clientSecretCredential = new ClientSecretCredential(tenantId, clientId, clientSecret);

			return new CertificateClient(new Uri(baseUrl), clientSecretCredential);
		}

		private SecretClient GetSecretClient(int userId)
		{
			var policyParameters = new AzureVaultPolicyParameters(userId, _userController.Value);
			var clientId = policyParameters.ClientId;
			var clientSecret = policyParameters.ClientSecret;
			var tenantId = policyParameters.TenantId;
			var baseUrl = policyParameters.BaseUrl;
			var clientSecretCredential = new ClientSecretCredential(tenantId, clientId, clientSecret);

			return new SecretClient(new Uri(baseUrl), clientSecretCredential);
		}
	}
}
