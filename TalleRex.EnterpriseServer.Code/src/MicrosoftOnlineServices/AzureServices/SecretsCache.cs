/*
 * Keeps two thread-safe in-memory caches keyed by string: application secrets by app id, and
 * base64 PKCS#12 certificate data by tenant id. A value comes from a caller-supplied factory the
 * first time its key is requested and stays until it is removed. Each certificate read also parses
 * the cached data and replaces it through the factory once it is inside the given number of days
 * before expiry.
 */
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography.X509Certificates;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices
{
    public class SecretsCache : ISecretsCache
    {
        private readonly ConcurrentDictionary<string, string> _tenantsApplicationSecrets;
        private readonly ConcurrentDictionary<string, string> _tenantsCertificates;

        public SecretsCache()
        {
            _tenantsCertificates = new ConcurrentDictionary<string, string>();
            _tenantsApplicationSecrets = new ConcurrentDictionary<string, string>();
        }

        public string GetApplicationSecret(string appId, Func<string, string> secretFactory)
        {
            // Under concurrent first requests for one key, GetOrAdd may run the factory more than
            // once, but only one result is stored and returned.
            return _tenantsApplicationSecrets.GetOrAdd(appId, secretFactory);
        }

        public void RemoveApplicationSecret(string appId)
        {
            _tenantsApplicationSecrets.TryRemove(appId, out _);
        }

        public string GetTenantCertificate(string tenantId, int daysBeforeExpiration, Func<string, string> certificateFactory)
        {
            var tenantCredentials = _tenantsCertificates.GetOrAdd(tenantId, certificateFactory);

            // The cached string must be base64 PKCS#12 with no password. EphemeralKeySet keeps the
            // private key in memory, and the certificate is disposed once the check is done.
            using var certificate = X509CertificateLoader.LoadPkcs12(Convert.FromBase64String(tenantCredentials), null, X509KeyStorageFlags.EphemeralKeySet);

            // With daysBeforeExpiration 7, a certificate that ends in 10 days is kept, because its
            // threshold is still 3 days ahead. One that ends in 5 days has a threshold already
            // past, so it is evicted and fetched again.
            if (certificate.NotAfter.AddDays(-daysBeforeExpiration) <= DateTime.Today)
            {
                RemoveTenantCertificate(tenantId);
                // The refreshed value is not checked again, so whatever the factory returns is
                // cached and returned even if it is also near expiry.
                tenantCredentials = _tenantsCertificates.GetOrAdd(tenantId, certificateFactory);
            }

            return tenantCredentials;
        }

        public void RemoveTenantCertificate(string tenantId)
        {
            _tenantsCertificates.TryRemove(tenantId, out _);
        }
    }
}
