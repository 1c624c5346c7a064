/*
 * Keeps certificate records in the database and their certificate bytes and optional passwords in
 * Azure Key Vault, linking the two by the vault object names stored on each record. Database rows
 * carry ids, tags, descriptions and cached attributes such as expiry and subject, while the vault
 * holds every uploaded version. Public operations wrap their work in TaskManager start, parameter
 * and complete calls, and log failures through WriteError before rethrowing. Private helpers each
 * open and dispose their own KeyVaultClient, built from settings read on behalf of user 1, and
 * block on its async calls. Adding needs the database id before the vault object name can be
 * formed, so the database insert always comes first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Azure.KeyVault;
using Microsoft.Azure.KeyVault.Models;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using TalleRex.EnterpriseServer.Base.Documentation.Certificates;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Code.Documentation.TaggedItems;

namespace TalleRex.EnterpriseServer.Code.Documentation.Certificates
{
    /// <summary>
    /// Static controller with no instance state; everything it shares between calls lives in the
    /// database or the vault.
    /// </summary>
    public class CertificatesController
    {
        /// <summary>
        /// Log message formats where {0} takes the certificate id and {1} the description, privacy
        /// and tag text summary built by the caller.
        /// </summary>
        private const string CERTIFICATE_CREATED = "Certificate created (id = {0} data = {1})";
        private const string CERTIFICATE_UPDATED = "Certificate updated (id = {0} data = {1})";

        /// <summary>
        /// Pages certificates for a user and returns both the total count and the rows of the
        /// requested page.
        /// </summary>
        public static CertificatesPaged GetCertificatesPaged(int userId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, int tagType, int tagTypeId, bool showDeleted)
        {
            TaskManager.StartTask("Certificates", "GET_CERTIFICATES_PAGED");

            TaskManager.WriteParameter("USER_ID", userId);

            try
            {
                var result = new CertificatesPaged();

                using (var reader = DataProvider.GetCertificatesPaged(userId, filterColumn, filterValue, sortColumn, startRow, maximumRows,
                    tagType, tagTypeId, showDeleted))
                {
                    // The provider returns two result sets: a single row whose first column is the
                    // total count, then the page rows.
                    reader.Read();

                    result.Count = (int)reader[0];

                    // Moves to the second result set so the list mapping reads certificate rows
                    // rather than the count row.
                    reader.NextResult();

                    result.Items = ObjectUtils.CreateListFromDataReader<Certificate>(reader).ToArray();

                    return result;
                }
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Returns the certificates chosen by the provider for the given number of days, with
        /// TaskManager bookkeeping around the call.
        /// </summary>
        public static List<Certificate> GetCertificatesToRenew(int days)
        {
            TaskManager.StartTask("Certificates", "GET_CERTIFICATES_TO_RENEW");

            try
            {
                var result = DataProvider.GetCertificatesToRenew(days);

                return result;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Creates the database record, uploads the certificate and optional password to the vault,
        /// then stores the vault names and version on the record. Returns the new id.
        /// </summary>
        public static int AddCertificate(string description, bool isPrivate, int userId, TagItemModel[] tagTypes,
            LinkedItemType linkedItemType, DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy,
            byte[] cert, string password)
        {
            TaskManager.StartTask("Certificates", "ADD_CERTIFICATE");

            TaskManager.WriteParameter("USER_ID", userId);
            TaskManager.WriteParameter("DESCRIPTION", description);
            TaskManager.WriteParameter("IS_PRIVASTE", isPrivate);
            // Logs only the tag ids, joined by commas, so tagTypes must not be null here.
            TaskManager.WriteParameter("TAG_TYPES", string.Join(",", tagTypes.ToList().Select(tt => tt.Id)));
            TaskManager.WriteParameter("TAG_ITEM_TYPE", linkedItemType);
            TaskManager.WriteParameter("CREATED_BY", createdBy);
            TaskManager.WriteParameter("UPDATED_BY", updatedBy);

            try
            {
                // Tags are passed to the provider as one serialized XML value, not row by row.
                var tagTypesXmlData = XmlHelper.Serialize(tagTypes);
                int id;

                using (IDataReader reader = DataProvider.AddCertificate(description, isPrivate, userId, tagTypesXmlData,
                    (int)linkedItemType, createdDate, updatedDate, createdBy, updatedBy))
                {
                    reader.Read();

                    // The id must be known before any vault call, because both vault key names
                    // embed it.
                    id = (int)reader[0];
                }

                string objectName;
                string version;
                string password_name = null;
                try
                {
                    var userName = UserController.GetUser(userId).UserName;
                    // Key names combine the new id and the owner's user name, so the same user
                    // gets a distinct object for every certificate.
                    objectName = GetVaultKey(id, userName);
                    // A null version means no earlier vault version exists to disable; the
                    // password is passed so the vault can open a protected PFX.
                    version = SetCertificateToVault(objectName, cert, null, password);
                    // A vault secret is created only when a password was given; otherwise
                    // password_name stays null and is stored as null.
                    if (!string.IsNullOrEmpty(password))
                    {
                        password_name = GetVaultPasswordKey(id, userName);
                        SetPasswordToVault(password_name, password);
                    }
                }
                catch
                {
                    // If any vault step fails, the freshly inserted row is removed for good so no
                    // record exists without a vault object, then the error is rethrown to the
                    // outer handler.
                    DataProvider.DeleteDocCertificate(id, true);
                    throw;
                }
                DataProvider.SetCertificateObjectNameAndVersion(id, objectName, password_name, version);
                var logString = string.Format("Text: {0}, Is Private: {1}, Tag Types: {2}",
                    description, isPrivate, string.Join(", ", tagTypes.Select(t => t.Text)));

                CertificatesLogController.AddCertificateLog(createdBy, id, createdDate,
                    string.Format(CERTIFICATE_CREATED, id, logString));

                // Reads expiry, subject and DNS names back from the vault and caches them on the
                // record, so reads do not need the vault later.
                UpdateCertificateAttrs(id, objectName);

                return id;
            }

            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Soft-deletes the record and disables its current vault version, then stores the version
        /// identifier the vault returns.
        /// </summary>
        public static void DisableCertificate(int id)
        {
            TaskManager.StartTask("Certificates", "DISABLE_CERTIFICATE");

            TaskManager.WriteParameter("CERTIFICATE_ID", id);

            try
            {
                var cert = GetCertificateById(id);
                string version;
                // The false flag asks the provider for a non-physical delete, in contrast to the
                // true passed by DeleteCertificate.
                DataProvider.DeleteDocCertificate(id, false);
                // The version is read after the soft delete but before SetCertificateVersion, so
                // it is still the version stored before this call.
                version = DeleteCertificateFromVault(cert.ObjectName, DataProvider.GetCertificateVersion(id), false);

                DataProvider.SetCertificateVersion(id, version);
            }

            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Reverses DisableCertificate: restores the record and re-enables the stored vault version
        /// with an expiry of DateTime.MaxValue.
        /// </summary>
        public static void EnableCertificate(int id)
        {
            TaskManager.StartTask("Certificates", "ENABLE_CERTIFICATE");

            TaskManager.WriteParameter("CERTIFICATE_ID", id);

            try
            {
                var cert = GetCertificateById(id);
                DataProvider.UndeleteCertificate(id);
                var version = EnableCertificateToVault(cert.ObjectName, DataProvider.GetCertificateVersion(id));

                DataProvider.SetCertificateVersion(id, version);
            }

            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Removes the certificate from the vault as a whole, then its password secret, and only
        /// then deletes the database row physically.
        /// </summary>
        public static void DeleteCertificate(int id)
        {
            TaskManager.StartTask("Certificates", "DELETE_CERTIFICATE");

            TaskManager.WriteParameter("CERTIFICATE_ID", id);

            try
            {
                var cert = GetCertificateById(id);
                // With physical set, the version argument is ignored and the whole vault
                // certificate is deleted.
                DeleteCertificateFromVault(cert.ObjectName, DataProvider.GetCertificateVersion(id), true);
                // Does nothing when no password name was stored.
                DeletePasswordFromVault(cert.PasswordName);
                DataProvider.DeleteDocCertificate(id, true);
            }

            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Builds one Certificate from a query that yields one row per tag link, taking the
        /// certificate fields from the first row.
        /// </summary>
        public static Certificate GetCertificateById(int id)
        {
            TaskManager.StartTask("Certificates", "GET_CERTIFICATE_BY_ID");

            TaskManager.WriteParameter("CERTIFICATE_ID", id);

            try
            {
                var query = ObjectUtils.CreateListFromDataReader<CertificateTag>(DataProvider.GetCertificateById(id)).ToArray();
                // First throws when the reader yields no rows, so an unknown id ends up in the
                // catch below rather than returning null.
                var certificateItem = query.First();
                var result = new Certificate
                {
                    Id = certificateItem.Id ?? default,
                    CreatedDate = certificateItem.CreatedDate,
                    IsPrivate = certificateItem.IsPrivate ?? default,
                    UserId = certificateItem.UserId ?? default,
                    Description = certificateItem.Description,
                    UserName = certificateItem.UserName,
                    CreatedBy = certificateItem.CreatedBy,
                    UpdatedBy = certificateItem.UpdatedBy,
                    TagItemModels = new List<TaggedItem>(),
                    ObjectName = certificateItem.ObjectName,
                    PasswordName = certificateItem.PasswordName,
                    UpdatedDate = certificateItem.UpdatedDate,
                    Expires = certificateItem.Expires,
                    Subject = certificateItem.Subject,
                    SubjectAlternativeNames = certificateItem.SubjectAlternativeNames
                };

                // Rows stored before attributes were cached lack expiry or subject; they are
                // filled from the vault on first read and written back to the database.
                if ((result.Expires == null || result.Subject == null) && !string.IsNullOrEmpty(result.ObjectName))
                {
                    var nwa = UpdateCertificateAttrs(id, result.ObjectName);
                    result.Expires = nwa.Expires;
                    result.Subject = nwa.Subject;
                    result.SubjectAlternativeNames = nwa.SubjectAlternativeNames;
                }

                // Every row becomes one TaggedItem; null ids map to 0 and a null tag type maps to
                // (TagType)(-1).
                foreach (var taggedItem in query)
                {
                    result.TagItemModels.Add(new TaggedItem
                    {
                        Id = taggedItem.TaggedItemId ?? default,
                        TagType = (TagType)(taggedItem.TagTypeInt ?? -1),
                        UserId = taggedItem.UserId ?? default,
                        LinkedItemType = (LinkedItemType)(taggedItem.TagItemTypeInt ?? default),
                        CreatedDate = taggedItem.CreatedDate,
                        LinkedItemId = taggedItem.TagItemId ?? default,
                        TagTypeId = taggedItem.TagTypeId ?? default,
                        TagTypeName = taggedItem.TagTypeName
                    });
                }

                return result;
            }
            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Lists every vault version of a certificate with its attributes, without TaskManager
        /// bookkeeping.
        /// </summary>
        public static CertificateHistory[] GetCertificatesHistory(int id)
        {
            string baseUrl;
            using (var client = GetKeyVaultClient(out baseUrl))
            {
                var certificate = GetCertificateById(id);
                var history = new List<CertificateHistory>();
                foreach (var certificateVersion in client.GetCertificateVersionsAsync(baseUrl, certificate.ObjectName).Result)
                {
                    // Version is the last '/' segment of the version identifier, so an id ending
                    // in "/name/v1" yields "v1".
                    history.Add(new CertificateHistory
                    {
                        Version = certificateVersion.Id.Split('/').Last(),
                        Updated = certificateVersion.Attributes.Updated,
                        Enabled = certificateVersion.Attributes.Enabled,
                        Created = certificateVersion.Attributes.Created,
                        Expires = certificateVersion.Attributes.Expires,
                        NotBefore = certificateVersion.Attributes.NotBefore,
                        RecoveryLevel = certificateVersion.Attributes.RecoveryLevel
                    });
                }
                return history.ToArray();
            }
        }

        /// <summary>
        /// Optionally uploads a new certificate version, updates, adds or removes the password
        /// secret, and writes the record with the resulting version.
        /// </summary>
        public static void UpdateCertificate(int certificateId, string description, bool isPrivate, int userId, DateTime createdDate, DateTime updatedDate, int updatedBy,
            byte[] cert, string password)
        {
            TaskManager.StartTask("Certificates", "UPDATE_CERTIFICATE");

            TaskManager.WriteParameter("CERTIFICATE_ID", certificateId);
            TaskManager.WriteParameter("USER_ID", userId);
            TaskManager.WriteParameter("DESCRIPTION", description);
            TaskManager.WriteParameter("IS_PRIVASTE", isPrivate);
            TaskManager.WriteParameter("UPDATED_BY", updatedBy);

            try
            {
                // Lazy loads the stored certificate at most once, and only when a branch below
                // actually reads it.
                var certificateLazy = new Lazy<Certificate>(() => GetCertificateById(certificateId));
                // With new bytes, the old version is disabled and the new one's version is used;
                // without them the stored version is kept. A password of exactly "********" means
                // reuse the password already in the vault.
                var version = cert != null && cert.Length > 0
                    ? SetCertificateToVault(certificateLazy.Value.ObjectName, cert,
                        DataProvider.GetCertificateVersion(certificateId), password == "********" ? GetPasswordFromVault(certificateLazy.Value.PasswordName) : password)
                    : DataProvider.GetCertificateVersion(certificateId);
                // Cached attributes are refreshed only after a new version was imported.
                if (cert != null && cert.Length > 0)
                {
                    UpdateCertificateAttrs(certificateId, certificateLazy.Value.ObjectName);
                }
                if (!string.IsNullOrEmpty(password))
                {
                    // "********" leaves the stored secret untouched; any other non-empty password
                    // replaces it or creates a new secret.
                    if (password != "********")
                    {
                        if (!string.IsNullOrEmpty(certificateLazy.Value.PasswordName))
                        {
                            SetPasswordToVault(certificateLazy.Value.PasswordName, password);
                        }
                        else
                        {
                            // With no secret yet, a name is derived as in AddCertificate and then
                            // saved on the record.
                            var userName = UserController.GetUser(userId).UserName;
                            var passwordName = GetVaultPasswordKey(certificateId, userName);
                            SetPasswordToVault(passwordName, password);
                            DataProvider.SetCertificatePasswordName(certificateId, passwordName);
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(certificateLazy.Value.PasswordName))
                {
                    DeletePasswordFromVault(certificateLazy.Value.PasswordName);
                    DataProvider.SetCertificatePasswordName(certificateId, null);
                }

                DataProvider.UpdateCertificate(certificateId, description, isPrivate, userId, createdDate, updatedDate, updatedBy, version);
            }

            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Full edit path: updates the record, replaces all tag links, and writes a log entry, all
        /// under one TaskManager task.
        /// </summary>
        public static void UpdateCertificateWithTags(int certificateId, string description, bool isPrivate, TagItemModel[] selectedTags,
            int updatedBy, byte[] cert, string password)
        {
            TaskManager.StartTask("Certificates", "UPDATE_CERTIFICATE_WITH_TAGS");

            TaskManager.WriteParameter("CERTIFICATE_ID", certificateId);
            TaskManager.WriteParameter("DESCRIPTION", description);
            TaskManager.WriteParameter("IS_PRIVASTE", isPrivate);


            try
            {
                var certificate = GetCertificateById(certificateId);

                if (certificate == null)
                {
                    // GetCertificateById throws rather than returning null when the row is
                    // missing, so this branch is reached only if it returns null some other way.
                    throw new ObjectNotFoundException(string.Format("Certificate with id = {0} not found.", certificateId));
                }

                // One timestamp is used both for the record's update date and for the creation
                // date of each new tag link.
                var utcNow = DateTime.UtcNow;

                // The description is HTML-decoded before storage, while the log entry below uses
                // the text as received.
                UpdateCertificate(certificate.Id, global::System.Web.HttpUtility.HtmlDecode(description), isPrivate, certificate.UserId, certificate.CreatedDate, utcNow,
                    updatedBy, cert, password);

                // Tags are replaced wholesale: all existing links for this certificate are
                // deleted, then each selected tag is added again.
                TaggedItemsController.DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(certificate.Id, (int)LinkedItemType.Certificate);

                foreach (var tag in selectedTags)
                {
                    TaggedItemsController.AddTaggedItem(certificate.UserId, (int)tag.TagType, tag.Id, (int)LinkedItemType.Certificate,
                        certificateId, utcNow, tag.Text);
                }

                var logString = string.Format("Text: {0}, Is Private: {1}, Tag Types: {2}",
                    description, isPrivate, string.Join(", ", selectedTags.Select(t => t.Text)));

                CertificatesLogController.AddCertificateLog(updatedBy, certificateId, certificate.CreatedDate,
                    string.Format(CERTIFICATE_UPDATED, certificateId, logString));
            }

            catch (Exception ex)
            {
                throw TaskManager.WriteError(ex);
            }
            finally
            {
                TaskManager.CompleteTask();
            }
        }

        /// <summary>
        /// Returns the current vault certificate; when a password is stored, the bytes are
        /// re-exported as a PFX protected by it.
        /// </summary>
        public static byte[] GetCertificateValueById(int id)
        {
            var certificate = GetCertificateById(id);
            // The read is logged under the current user, or under user 1 when no user is in the
            // security context.
            CertificatesLogController.AddCertificateLog(SecurityContext.User?.UserId ?? 1, id, DateTime.Now, "Current certificate value (version: " + certificate.Version + ") requested from Vault");
            var cert = GetCertificateFromVault(certificate.ObjectName, null);
            return AddPasswordToPfx(cert, GetPasswordFromVault(certificate.PasswordName));
        }
        /// <summary>
        /// Returns the stored password, or null when the certificate has no password secret, after
        /// logging the request.
        /// </summary>
        public static string GetPasswordValueById(int id)
        {
            var certificate = GetCertificateById(id);
            CertificatesLogController.AddCertificateLog(SecurityContext.User?.UserId ?? 1, id, DateTime.Now, "Current password value (version: " + certificate.Version + ") requested from Vault");
            return GetPasswordFromVault(certificate.PasswordName);
        }
        /// <summary>
        /// Leaves the bytes unchanged for an empty password; otherwise imports them without a
        /// password as exportable and exports them as a PFX protected with the given password.
        /// </summary>
        private static byte[] AddPasswordToPfx(byte[] result, string password)
        {
            if (string.IsNullOrEmpty(password))
                return result;

            var certificateCollection = new X509Certificate2Collection();
            certificateCollection.Import(result, null, X509KeyStorageFlags.Exportable);
            return certificateCollection.Export(X509ContentType.Pfx, password);
        }

        /// <summary>
        /// Like GetCertificateValueById but for a named historical version. The log is written
        /// before the lookup, so it is recorded even when the id fails to resolve.
        /// </summary>
        public static byte[] GetCertificateValueByIdVersion(int id, string version)
        {
            CertificatesLogController.AddCertificateLog(SecurityContext.User?.UserId ?? 1, id, DateTime.Now, "History certificate value (version: " + version + ") requested from Vault");
            var certificate = GetCertificateById(id);
            var cert = GetCertificateFromVault(certificate.ObjectName, version);
            return AddPasswordToPfx(cert, GetPasswordFromVault(certificate.PasswordName));
        }

        /// <summary>
        /// Strips '.', ',', space, '_' and '&amp;' from the user name, so id 42 with user name
        /// "ab.c d" gives "Certificates-42-abcd".
        /// </summary>
        private static string GetVaultKey(int id, string userName)
        {
            return string.Format("Certificates-{0}-{1}", id, userName.Replace(".", "").Replace(",", "").Replace(" ", "").Replace("_", "").Replace("&", ""));
        }

        /// <summary>
        /// Same stripping as GetVaultKey but with its own prefix, so the password secret never
        /// shares the certificate object's name.
        /// </summary>
        private static string GetVaultPasswordKey(int id, string userName)
        {
            return string.Format("CertificatePasswrods-{0}-{1}", id, userName.Replace(".", "").Replace(",", "").Replace(" ", "").Replace("_", "").Replace("&", ""));
        }

        /// <summary>
        /// Reads the current vault version, caches its expiry, subject and comma-separated DNS
        /// alternative names in the database, and returns them in a partial Certificate.
        /// </summary>
        private static Certificate UpdateCertificateAttrs(int id, string key)
        {
            string baseUrl;
            using (var client = GetKeyVaultClient(out baseUrl))
            {
                var cert = client.GetCertificateAsync(baseUrl, key).Result;
                var expires = cert.Attributes.Expires;
                var subject = cert.Policy?.X509CertificateProperties?.Subject;
                // Missing policy or name data yields an empty string rather than null.
                var alternativeNames = string.Join(", ", cert.Policy?.X509CertificateProperties?.SubjectAlternativeNames?.DnsNames ?? new List<string>());
                DataProvider.SetCertificateAttrs(id, expires, subject, alternativeNames);
                return new Certificate()
                {
                    Expires = expires,
                    Subject = subject,
                    SubjectAlternativeNames = alternativeNames
                };
            }
        }

        /// <summary>
        /// Returns null without touching the vault when no secret name is stored.
        /// </summary>
        private static string GetPasswordFromVault(string key)
        {
            if (string.IsNullOrEmpty(key))
                return null;

            string baseUrl;
            using (var client = GetKeyVaultClient(out baseUrl))
            {
                var value = client.GetSecretAsync(baseUrl, key).Result;
                return value.Value;
            }
        }

        /// <summary>
        /// Imports the bytes as a new version under the key; when an earlier version is given, that
        /// version is disabled and expired now, so at most the new version stays active from this
        /// call.
        /// </summary>
        private static string SetCertificateToVault(string key, byte[] cert, string version, string password)
        {
            string baseUrl;
            using (var client = GetKeyVaultClient(out baseUrl))
            {
                var base64 = Convert.ToBase64String(cert);
                var versionUrl = client.ImportCertificateAsync(baseUrl, key, base64, password).Result.CertificateIdentifier.Version;
                if (!string.IsNullOrEmpty(version))
                {
                    client.UpdateCertificateAsync(baseUrl, key, version,
                        attributes: new CertificateAttributes(enabled: false, notBefore: null,
                        expires: DateTime.UtcNow,
                        created: null,
                        updated: null,
                        recoveryLevel: null)
                        ).Wait();
                }
                return versionUrl;
            }
        }
        /// <summary>
        /// Writes the value as a new secret version and returns that version's identifier.
        /// </summary>
        private static string SetPasswordToVault(string key, string value)
        {
            string baseUrl;
            using (var client = GetKeyVaultClient(out baseUrl))
            {
                return client.SetSecretAsync(baseUrl, key, value,
                    attributes: new SecretAttributes(notBefore: DateTime.UtcNow, created: DateTime.UtcNow)).Result.SecretIdentifier.Version;
            }
        }

        /// <summary>
        /// Enables the given version and sets its expiry to DateTime.MaxValue, returning the
        /// version identifier reported in the response.
        /// </summary>
        private static string EnableCertificateToVault(string key, string version)
        {
            string baseUrl;
            using (var client = GetKeyVaultClient(out baseUrl))
            {
                return client.UpdateCertificateAsync(baseUrl, key, version,
                    attributes: new CertificateAttributes(enabled: true, notBefore: null,
                        expires: DateTime.MaxValue,
                        created: null,
                        updated: null,
                        recoveryLevel: null)).Result.SecretIdentifier.Version;
            }
        }

        /// <summary>
        /// Physical deletion removes the whole vault certificate and returns null; otherwise only
        /// the given version is disabled and expired now, and its identifier is returned.
        /// </summary>
        private static string DeleteCertificateFromVault(string key, string version, bool physical)
        {
            string baseUrl;
            using (var client = GetKeyVaultClient(out baseUrl))
            {
                if (physical)
                {
                    client.DeleteCertificateAsync(baseUrl, key).Wait();
                    return null;
                }

                return client.UpdateCertificateAsync(baseUrl, key, version,
                    attributes: new CertificateAttributes(enabled: false, notBefore: null,
                    expires: DateTime.UtcNow,
                    created: null,
                    updated: null,
                    recoveryLevel: null)).Result.SecretIdentifier.Version;
            }
        }
        private static void DeletePasswordFromVault(string key)
        {
            if (string.IsNullOrEmpty(key))
                return;

            string baseUrl;
            using (var client = GetKeyVaultClient(out baseUrl))
            {
                    client.DeleteSecretAsync(baseUrl, key).Wait();
            }
        }

        /// <summary>
        /// Reads client id, secret and base URL from user 1's "AzureKeyVaultPolicy" settings;
        /// baseUrl is returned through the out parameter for use on each vault call.
        /// </summary>
        private static KeyVaultClient GetKeyVaultClient(out string baseUrl)
        {
            var settings = UserController.GetUserSettingsBehalfOfUser(1, "AzureKeyVaultPolicy");
            var clientId = settings["ClientId"];
            var clientSecret = settings["ClientSecret"];
            baseUrl = settings["BaseUrl"];
            // The callback obtains a token with the client credentials whenever the vault asks;
            // the null token cache means nothing is cached between these authentication contexts.
            return new KeyVaultClient(async (authority, resource, scope) =>
            {
                var credential = new ClientCredential(clientId, clientSecret);
                var authContext = new AuthenticationContext(authority, (TokenCache)null);
                var result = await authContext.AcquireTokenAsync(resource, credential);
                return result.AccessToken;
            });
        }
        /// <summary>
        /// Forwards the list of ids and flag to the provider, without TaskManager bookkeeping.
        /// </summary>
        public static void SetRequiresAuthorization(List<int> ids, bool required)
        {
            DataProvider.SetCertificatesRequiresAuthorization(ids, required);
        }
    }
}
