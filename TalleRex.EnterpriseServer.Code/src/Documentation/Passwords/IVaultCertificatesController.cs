/*
 * Reads and deletes vault certificates and secrets, and lists their names. Every call carries the
 * acting user's id.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.Documentation.Passwords;

public interface IVaultCertificatesController
{
    string GetNotExpiredCertificate(string tenantId, int userId);
    void DeleteCertificate(string tenantId, int userId);

    void DeleteSecret(string secretName, int userId);

    IEnumerable<string> GetAllSecrets(int userId);

    IEnumerable<string> GetAllCertificates(int userId);
}
