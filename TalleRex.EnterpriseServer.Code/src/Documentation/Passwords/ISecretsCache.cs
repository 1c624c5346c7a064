/*
 * Caches application secrets by app id and tenant certificates by tenant id. Each getter takes a
 * factory delegate, and each kind has its own remove call.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.Documentation.Passwords;

public interface ISecretsCache
{
    string GetApplicationSecret(string appId, Func<string, string> secretFactory);

    void RemoveApplicationSecret(string appId);

    string GetTenantCertificate(string tenantId, int daysBeforeExpiration, Func<string, string> certificateFactory);

    void RemoveTenantCertificate(string tenantId);
}
