/*
 * Manages certificate records in the database together with their PFX content and optional
 * passwords held in Azure Key Vault, keeping the two stores in step. Most public methods run
 * inside a task-manager task: the task is started first, errors are passed through WriteError and
 * rethrown, and the task is completed in a finally block. A certificate's vault object name is
 * built from its database id and its owner's user name, so creation inserts the row before
 * touching the vault. Later calls read ObjectName, PasswordName and version back from the row.
 * Each vault operation builds a fresh KeyVaultClient from stored settings and blocks on the async
 * call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Azure.KeyVault;
using Microsoft.Azure.KeyVault.Models;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Certificates;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Tags;
using TalleRex.CoreEnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Code.Documentation.TaggedItems;
using TalleRex.EnterpriseServer;

namespace TalleRex.CoreEnterpriseServer.Code.Documentation.Certificate
{
    using Certificate = TalleRex.CoreEnterpriseServer.Base.Documentation.Certificates.Certificate;

    public partial class CertificatesController : ICertificatesController
    {
        /// <summary>
        /// Log message templates: {0} receives the certificate id and {1} the text built from
        /// description, privacy flag and tag texts.
        /// </summary>
        private const string CERTIFICATE_CREATED = "Certificate created (id = {0} data = {1})";
        private const string CERTIFICATE_UPDATED = "Certificate updated (id = {0} data = {1})";

        /// <summary>
        /// Dependencies are held as Lazy and resolved on first Value access, so a method only
        /// instantiates the services it actually reaches.
        /// </summary>
        private readonly Lazy<IUserController> _userController;
        private readonly Lazy<ITaskManager> _taskManager;
        private readonly Lazy<IDataProvider> _dataProvider;
        private readonly Lazy<ICertificatesLogController> _certificatesLogController;
        private readonly Lazy<ITaggedItemsController> _taggedItemsController;
        private readonly Lazy<SecurityContext> _securityContext;

        public CertificatesController(Lazy<IUserController> userController, Lazy<ITaskManager> taskManager, Lazy<IDataProvider>  dataProvider, Lazy<ICertificatesLogController> certificatesLogController,
            Lazy<ITaggedItemsController> taggedItemsController, Lazy<SecurityContext> securityContext)
        {
            _securityContext = securityContext;
            _taggedItemsController = taggedItemsController;
            _certificatesLogController = certificatesLogController;
            _dataProvider = dataProvider;
            _taskManager = taskManager;
            _userController = userController;
        }

        /// <summary>
        /// Reads two result sets from one reader: the first row's first column is the total match
        /// count, and the second set holds the certificates. For example, a first set whose single
        /// row holds 57 gives Count 57, however many items the second set returns.
        /// </summary>
        public CertificatesPaged GetCertificatesPaged(int userId, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows, int tagType, int tagTypeId, bool showDeleted)
        {
            _taskManager.Value.StartTask("Certificates", "GET_CERTIFICATES_PAGED");
            _taskManager.Value.WriteParameter("USER_ID", userId);

            try
            {
                var result = new CertificatesPaged();

                using (IDataReader reader = _dataProvider.Value.GetCertificatesPaged(userId, filterColumn, filterValue, sortColumn, startRow, maximumRows, tagType, tagTypeId, showDeleted))
                {
                    // Read must come before the indexer, and NextResult must move past the count
                    // set before mapping; reordering these steps would read the wrong rows.
                    reader.Read();
                    result.Count = (int)reader[0];
                    reader.NextResult();
                    result.Items = ObjectUtils.CreateListFromDataReader<Certificate>(reader).ToArray();

                    return result;
                }
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Passes the day window straight to the data provider; which certificates qualify is
        /// decided there.
        /// </summary>
        public List<Certificate> GetCertificatesToRenew(int days)
        {
            _taskManager.Value.StartTask("Certificates", "GET_CERTIFICATES_TO_RENEW");

            try
            {
                return _dataProvider.Value.GetCertificatesToRenew(days);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }           
        }

        public int AddCertificate(string description, bool isPrivate, int userId, TagItemModel[] tagTypes, LinkedItemType linkedItemType, DateTime createdDate,
            DateTime updatedDate, int createdBy, int updatedBy, byte[] cert, string password)
        {
            _taskManager.Value.StartTask("Certificates", "ADD_CERTIFICATE");
            _taskManager.Value.WriteParameter("USER_ID", userId);
            _taskManager.Value.WriteParameter("DESCRIPTION", description);
            _taskManager.Value.WriteParameter("IS_PRIVASTE", isPrivate);
            // Only tag ids are logged, as a comma-separated list; for example, ids 3 and 7 give
            // "3,7".
            _taskManager.Value.WriteParameter("TAG_TYPES", string.Join(",", tagTypes.ToList().Select(tt => tt.Id)));
            _taskManager.Value.WriteParameter("TAG_ITEM_TYPE", linkedItemType);
            _taskManager.Value.WriteParameter("CREATED_BY", createdBy);
            _taskManager.Value.WriteParameter("UPDATED_BY", updatedBy);

            try
            {
                // Tags travel to the provider as one XML string, so the row and its tag links are
                // written in a single call whose reader returns the new id in its first column.
                var xmlTags = XmlHelper.Serialize(tagTypes);
                int id;
                using (var reader = _dataProvider.Value.AddCertificate(description, isPrivate, userId, xmlTags, (int)linkedItemType, createdDate, updatedDate, createdBy, updatedBy))
                {
                    reader.Read();
                    id = (int)reader[0];
                }

                // Add certificate to vault
                string key;
                string passwordKey = null;
                string version;
                try
                {
                    // The owner's user name feeds the vault key, so the lookup sits inside the
                    // inner try and a failure here also removes the new row.
                    var user = ((UserInfo) _userController.Value.GetUser(userId)).UserName;

                    key = GetVaultKey(id, user);

                    // A null version means no earlier vault version is disabled; the password, if
                    // any, is handed to the import so the vault can open the PFX.
                    version = SetCertificateToVault(key, cert, null, password);
                    // passwordKey stays null when no password is given, and that null is what the
                    // row stores as its password name.
                    if (!string.IsNullOrEmpty(password))
                    {
                        passwordKey = GetVaultPasswordKey(id, user);
                        SetPasswordToVault(passwordKey, password);
                    }
                }
                catch
                {
                    // The flag true is the same one DeleteCertificate uses for permanent removal,
                    // so a failed vault write leaves no row behind; the original exception is
                    // rethrown unchanged.
                    _dataProvider.Value.DeleteDocCertificate(id, true);
                    throw;
                }


                // Only after the vault writes succeed does the row get its object name, password
                // name and version.
                _dataProvider.Value.SetCertificateObjectNameAndVersion(id, key, passwordKey, version);

                var logString = string.Format("Text: {0}, Is Private: {1}, Tag Types: {2}", description, isPrivate,
                    string.Join(", ", tagTypes.Select(t => t.Text)));
                _certificatesLogController.Value.AddCertificateLog(createdBy, id, createdDate, string.Format(CERTIFICATE_CREATED, id, logString));

                // A failure here is reported as an error even though the row and vault entry
                // already exist.
                UpdateCertificateAttrs(id, key);

                return id;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Disables without removing: the row is marked deleted with false, then the current vault
        /// version is disabled with its expiry set to now, and the version string the vault returns
        /// is stored back.
        /// </summary>
        public void DisableCertificate(int id)
        {
            _taskManager.Value.StartTask("Certificates", "DISABLE_CERTIFICATE");
            _taskManager.Value.WriteParameter("CERTIFICATE_ID", id);

            try
            {
                // Loading first means an unknown id fails before either store changes.
                var certificate = GetCertificateById(id);

                _dataProvider.Value.DeleteDocCertificate(id, false);
                var version = DeleteCertificateFromVault(certificate.ObjectName, _dataProvider.Value.GetCertificateVersion(id), false);
                _dataProvider.Value.SetCertificateVersion(id, version);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Reverses DisableCertificate by clearing the deleted flag, then re-enabling the stored
        /// vault version with expiry DateTime.MaxValue and storing the returned version.
        /// </summary>
        public void EnableCertificate(int id)
        {
            _taskManager.Value.StartTask("Certificates", "ENABLE_CERTIFICATE");
            _taskManager.Value.WriteParameter("CERTIFICATE_ID", id);

            try
            {
                var certificate = GetCertificateById(id);

                _dataProvider.Value.UndeleteCertificate(id);
                // The version read from the row is the one DisableCertificate stored, so enabling
                // targets that same vault version.
                var version = EnableCertificateToVault(certificate.ObjectName, _dataProvider.Value.GetCertificateVersion(id));
                _dataProvider.Value.SetCertificateVersion(id, version);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        public void DeleteCertificate(int id)
        {
            _taskManager.Value.StartTask("Certificates", "DELETE_CERTIFICATE");
            _taskManager.Value.WriteParameter("CERTIFICATE_ID", id);

            try
            {
                var certificate = GetCertificateById(id);

                // First delete certificate and password from vault...
                DeleteCertificateFromVault(certificate.ObjectName, _dataProvider.Value.GetCertificateVersion(id), true);
                // Does nothing when PasswordName is empty, so certificates imported without a
                // password go straight to row deletion.
                DeletePasswordFromVault(certificate.PasswordName);

                // ...Then if vault failed to delete, leave sql record.
                _dataProvider.Value.DeleteDocCertificate(id, true);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// The provider returns one row per tag, each repeating the certificate columns;
        /// certificate fields come from the first row and every row adds one TaggedItem. An id with
        /// no rows makes First throw, which surfaces through WriteError.
        /// </summary>
        public Certificate GetCertificateById(int id)
        {
            _taskManager.Value.StartTask("Certificates", "GET_CERTIFICATE_BY_ID");
            _taskManager.Value.WriteParameter("CERTIFICATE_ID", id);

            try
            {
                var certificateTags = ObjectUtils.CreateListFromDataReader<CertificateTag>(_dataProvider.Value.GetCertificateById(id)).ToArray();
                var firstTag = certificateTags.First();

                // Nullable columns fall back to defaults: a missing id or user id becomes 0 and a
                // missing private flag becomes false.
                var certificateToUpdate = new Certificate
                {
                    Id = firstTag.Id ?? 0,
                    CreatedDate = firstTag.CreatedDate,
                    IsPrivate = firstTag.IsPrivate ?? false,
                    UserId = firstTag.UserId ?? 0,
                    Description = firstTag.Description,
                    UserName = firstTag.UserName,
                    CreatedBy = firstTag.CreatedBy,
                    UpdatedBy = firstTag.UpdatedBy,
                    TagItemModels = new List<TaggedItem>(),
                    ObjectName = firstTag.ObjectName,
                    PasswordName = firstTag.PasswordName,
                    UpdatedDate = firstTag.UpdatedDate,
                    Expires = firstTag.Expires,
                    Subject = firstTag.Subject,
                    SubjectAlternativeNames = firstTag.SubjectAlternativeNames,
                };
                
                // If certificate is saved before scema changed, or api call was failed last time, then update attrs...
                if (!certificateToUpdate.Expires.HasValue || certificateToUpdate.Subject == null)
                {
                    // Writes the vault values to the row and copies them onto the returned object;
                    // a vault policy without a subject leaves Subject null, so such a certificate
                    // repeats this call on every read.
                    var updatedCertificate = UpdateCertificateAttrs(id, certificateToUpdate.ObjectName);
                    certificateToUpdate.Expires = updatedCertificate.Expires;
                    certificateToUpdate.Subject = updatedCertificate.Subject;
                    certificateToUpdate.SubjectAlternativeNames = updatedCertificate.SubjectAlternativeNames;
                }

                // An unset tag type maps to -1 and an unset linked item type to 0 before the int
                // casts, so every row still yields an entry.
                foreach (var certificateTag in certificateTags)
                {
                    certificateToUpdate.TagItemModels.Add(new TaggedItem(){
                        Id = certificateTag.TaggedItemId ?? 0,
                        TagType = (TagType)(certificateTag.TagTypeInt ?? -1),
                        UserId = certificateTag.UserId ?? 0,
                        LinkedItemType = (LinkedItemType) (certificateTag.TagItemTypeInt ?? 0),
                        CreatedDate = certificateTag.CreatedDate,
                        LinkedItemId = certificateTag.TagItemId ?? 0,
                        TagTypeId = certificateTag.TagTypeId ?? 0,
                        TagTypeName = certificateTag.TagTypeName
                    });
                }
                
                return certificateToUpdate;
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Lists every vault version of the certificate without a task wrapper. Each version's Id
        /// is a URL whose last path segment is the version; for example, an Id ending in
        /// "/certificates/name/abc123" gives "abc123".
        /// </summary>
        public CertificateHistory[] GetCertificatesHistory(int id)
        {
            using (var client = GetKeyVaultClient(out var baseUrl))
            {
                // GetCertificateById runs its own task and may call the vault to refresh
                // attributes before the versions are listed.
                var certificate = GetCertificateById(id);

                var versions = client.GetCertificateVersionsAsync(baseUrl, certificate.ObjectName).Result;

                var certificateHistory = new List<CertificateHistory>();
                foreach (var version in versions)
                {
                    certificateHistory.Add(new CertificateHistory()
                    {
                        Version = version.Id.Split('/').Last(),
                        Updated = version.Attributes.Updated,
                        Enabled = version.Attributes.Enabled,
                        Created = version.Attributes.Created,
                        Expires = version.Attributes.Expires,
                        NotBefore = version.Attributes.NotBefore,
                        RecoveryLevel = version.Attributes.RecoveryLevel
                    });
                }

                return certificateHistory.ToArray();
            }
        }

        /// <summary>
        /// Replaces description and privacy, and optionally the PFX and password. The
        /// eight-asterisk password value means keep the stored password: it is fetched from the
        /// vault for any re-import and no password write happens.
        /// </summary>
        public void UpdateCertificate(int certificateId, string description, bool isPrivate, int userId, DateTime createdDate, DateTime updatedDate, int updatedBy, byte[] cert, string password)
        {
            _taskManager.Value.StartTask("Certificates", "UPDATE_CERTIFICATE");
            _taskManager.Value.WriteParameter("CERTIFICATE_ID", certificateId);
            _taskManager.Value.WriteParameter("USER_ID", userId);
            _taskManager.Value.WriteParameter("DESCRIPTION", description);
            _taskManager.Value.WriteParameter("IS_PRIVASTE", isPrivate);
            _taskManager.Value.WriteParameter("UPDATED_BY", updatedBy);

            try
            {
                // Lazy defers the database read: when there is no new cert and the password is the
                // asterisk value, no branch touches currentCertificate and the record is never
                // loaded.
                var currentCertificate = new Lazy<Certificate>(() => GetCertificateById(certificateId));

                // A non-empty cert is imported as a new vault version and the version recorded on
                // the row is disabled; otherwise the row's version is kept. For example, with v1
                // on the row and new bytes supplied, the import's new version is returned and v1
                // is disabled.
                string version = (cert != null && cert.Length > 0)
                    ? SetCertificateToVault(currentCertificate.Value.ObjectName, cert,
                        _dataProvider.Value.GetCertificateVersion(certificateId),
                        password == "********" ? GetPasswordFromVault(currentCertificate.Value.PasswordName) : password)
                    : _dataProvider.Value.GetCertificateVersion(certificateId);

                if (cert != null && cert.Length > 0)
                {
                    // Attributes are refreshed only after a new import, since only an import can
                    // change them.
                    UpdateCertificateAttrs(certificateId, currentCertificate.Value.ObjectName);
                }
                
                // A new value overwrites the existing secret, or creates one under a key built as
                // in AddCertificate and records its name. An empty value deletes any existing
                // secret and clears the row's password name. The asterisk value changes nothing.
                if (!string.IsNullOrEmpty(password))
                {
                    if (password != "********")
                    {
                        if (!string.IsNullOrEmpty(currentCertificate.Value.PasswordName))
                        {
                            SetPasswordToVault(currentCertificate.Value.PasswordName, password);
                        }
                        else
                        {
                            var user = ((UserInfo) _userController.Value.GetUser(userId)).UserName;
                            var passwordKey = GetVaultPasswordKey(certificateId, user);
                            SetPasswordToVault(passwordKey, password);
                            
                            _dataProvider.Value.SetCertificatePasswordName(certificateId, passwordKey);
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(currentCertificate.Value.PasswordName))
                {
                    DeletePasswordFromVault(currentCertificate.Value.PasswordName);
                    _dataProvider.Value.SetCertificatePasswordName(certificateId, null);
                }
                
                // The row update runs last, after the vault changes, so a vault failure leaves the
                // stored version and description untouched; version may equal the previous one.
                _dataProvider.Value.UpdateCertificate(certificateId, description, isPrivate, userId, createdDate, updatedDate, updatedBy, version);
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Applies an update, then replaces the certificate's tag links wholesale and writes an
        /// update log entry. All new links share one UtcNow timestamp, which is also passed as the
        /// update date.
        /// </summary>
        public void UpdateCertificateWithTags(int certificateId, string description, bool isPrivate, TagItemModel[] selectedTags, int updatedBy, byte[] cert, string password)
        {
            _taskManager.Value.StartTask("Certificates", "UPDATE_CERTIFICATE_WITH_TAGS");
            _taskManager.Value.WriteParameter("CERTIFICATE_ID", certificateId);
            _taskManager.Value.WriteParameter("DESCRIPTION", description);
            _taskManager.Value.WriteParameter("IS_PRIVASTE", isPrivate);

            try
            {
                var certificateToUpdate = GetCertificateById(certificateId);
                if (certificateToUpdate == null) throw new ObjectNotFoundException($"Certificate with id = {certificateId} not found.");

                var updatedDate = DateTime.UtcNow;

                // The description is HTML-decoded before storage, while the log line below uses
                // the raw text; owner and created date come from the stored record, not the
                // caller.
                UpdateCertificate(certificateToUpdate.Id, System.Web.HttpUtility.HtmlDecode(description), isPrivate, certificateToUpdate.UserId, certificateToUpdate.CreatedDate, updatedDate, updatedBy, cert, password);

                // Deleting every link for this certificate before re-adding makes the selected set
                // the full result, and an empty selectedTags leaves none. The literal 5 is the
                // same in both calls.
                _taggedItemsController.Value.DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(certificateToUpdate.Id, 5);

                foreach (var tagItemModel in selectedTags)
                {
                    // Links are attributed to the certificate owner's user id rather than to
                    // updatedBy.
                    _taggedItemsController.Value.AddTaggedItem(certificateToUpdate.UserId, (int)tagItemModel.TagType, tagItemModel.Id, 5, certificateId, updatedDate, tagItemModel.Text);
                }

                var logString = string.Format("Text: {0}, Is Private: {1}, Tag Types: {2}", description, isPrivate,
                    string.Join(", ", selectedTags.Select(t => t.Text)));
                _certificatesLogController.Value.AddCertificateLog(updatedBy, certificateId, certificateToUpdate.CreatedDate, string.Format(CERTIFICATE_UPDATED, certificateId, logString));
            }
            catch (Exception ex)
            {
                throw _taskManager.Value.WriteError(ex);
            }
            finally
            {
                _taskManager.Value.CompleteTask();
            }
        }

        /// <summary>
        /// Logs access before fetching, falling back to user id 1 when the security context has no
        /// user. It then returns the latest vault content, re-exported under the stored password if
        /// one exists.
        /// </summary>
        public byte[] GetCertificateValueById(int id)
        {
            var certificate = GetCertificateById(id);

            // Save that value for this certificate has been exposed to the user
            _certificatesLogController.Value.AddCertificateLog(_securityContext.Value.User?.UserId ?? 1, id, DateTime.Now, "Current certificate value (version: " + certificate.Version + ") requested from Vault");

            return AddPasswordToPfx(GetCertificateFromVault(certificate.ObjectName, null), GetPasswordFromVault(certificate.PasswordName));
        }

        public string GetPasswordValueById(int id)
        {
            var certificate = GetCertificateById(id);

            // Save that value for this certificate has been exposed to the user
            _certificatesLogController.Value.AddCertificateLog(_securityContext.Value.User?.UserId ?? 1, id, DateTime.Now, "Current password value (version: " + certificate.Version + ") requested from Vault");
            
            // Returns null when the certificate has no password name.
            return GetPasswordFromVault(certificate.PasswordName);
        }

        /// <summary>
        /// A null or empty password returns the vault bytes unchanged. Otherwise the bytes are
        /// loaded with no password and marked exportable, so the certificate and any private key
        /// can be written into a new PFX protected by the password.
        /// </summary>
        private static byte[] AddPasswordToPfx(byte[] result, string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return result;
            }

            var certificate = new X509Certificate2(result, (string)null, X509KeyStorageFlags.Exportable);
            return certificate.Export(X509ContentType.Pfx, password);
        }

        /// <summary>
        /// Logs before loading the record, so a request for an unknown id is still logged; version
        /// selects a historical vault version, such as one listed by GetCertificatesHistory.
        /// </summary>
        public byte[] GetCertificateValueByIdVersion(int id, string version)
        {
            _certificatesLogController.Value.AddCertificateLog(_securityContext.Value.User?.UserId ?? 1, id, DateTime.Now, "History certificate value (version: " + version + ") requested from Vault");

            var certificate = GetCertificateById(id);
            return AddPasswordToPfx(GetCertificateFromVault(certificate.ObjectName, version), GetPasswordFromVault(certificate.PasswordName));
        }
        
        /// <summary>
        /// Strips dots, commas, spaces, underscores and ampersands from the user name; for example,
        /// id 42 with user "a.b c" gives "Certificates-42-abc".
        /// </summary>
        private static string GetVaultKey(int id, string userName)
        {
            return $"Certificates-{id}-{userName.Replace(".", "").Replace(",", "").Replace(" ", "").Replace("_", "").Replace("&", "")}";
        }

        /// <summary>
        /// Uses the same stripping as GetVaultKey under a different prefix, so a certificate and
        /// its password secret never share a name.
        /// </summary>
        private static string GetVaultPasswordKey(int id, string userName)
        {
            return $"CertificatePasswrods-{id}-{userName.Replace(".", "").Replace(",", "").Replace(" ", "").Replace("_", "").Replace("&", "")}";
        }

        /// <summary>
        /// Reads the current vault certificate, stores its expiry, policy subject and DNS
        /// alternative names on the row, and returns a Certificate carrying only those three
        /// fields. DNS names are joined with ", ", so two names give "a.com, b.com" and none gives
        /// an empty string.
        /// </summary>
        private Certificate UpdateCertificateAttrs(int id, string key)
        {
            using (var client = GetKeyVaultClient(out var baseUrl))
            {
                var result = client.GetCertificateAsync(baseUrl, key).Result;
                var expires = result.Attributes.Expires;
                
                var subject = result.Policy?.X509CertificateProperties?.Subject;
                var alternativeNames = string.Join(", ", result.Policy?.X509CertificateProperties?.SubjectAlternativeNames?.DnsNames ?? new List<string>());

                _dataProvider.Value.SetCertificateAttrs(id, expires, subject, alternativeNames);

                return new Certificate()
                {
                    Expires = expires,
                    Subject = subject,
                    SubjectAlternativeNames = alternativeNames
                };
            }
        }

        /// <summary>
        /// A null or empty key returns null without contacting the vault, which lets certificates
        /// without a password pass through AddPasswordToPfx unchanged.
        /// </summary>
        private string GetPasswordFromVault(string key)
        {
            if (string.IsNullOrEmpty(key)) return null;

            using (var client = GetKeyVaultClient(out var baseUrl))
            {
                return client.GetSecretAsync(baseUrl, key).Result.Value;
            }
        }

        /// <summary>
        /// Imports the base64 PFX as a new version under key. If version names the previous one,
        /// that version is then disabled with expiry now. Returns the new version's identifier.
        /// </summary>
        private string SetCertificateToVault(string key, byte[] cert, string version, string password)
        {
            using (var client = GetKeyVaultClient(out var baseUrl))
            {
                var result = client.ImportCertificateAsync(baseUrl, key, Convert.ToBase64String(cert), password).Result;

                if (!string.IsNullOrEmpty(version))
                {
                    client.UpdateCertificateAsync(baseUrl, key, version, null,
                        new CertificateAttributes(false, null, DateTime.UtcNow, null, null)).Wait();
                }
                
                return result.CertificateIdentifier.Version;
            }
        }

        /// <summary>
        /// Writes the secret as a new version under key and returns that version; callers here
        /// ignore the return value.
        /// </summary>
        private string SetPasswordToVault(string key, string value)
        {
            using (var client = GetKeyVaultClient(out var baseUrl))
            {
                return client.SetSecretAsync(baseUrl, key, value, null, null, new SecretAttributes(null, DateTime.UtcNow, null, DateTime.UtcNow)).Result.SecretIdentifier.Version;
            }
        }

        private string EnableCertificateToVault(string key, string version)
        {
            using (var client = GetKeyVaultClient(out var baseUrl))
            {
                return client.UpdateCertificateAsync(baseUrl, key, version, null, new CertificateAttributes(true, null, DateTime.MaxValue)).Result.SecretIdentifier.Version;
            }
        }

        /// <summary>
        /// When physical is true, deletes the whole certificate by name and returns null. When
        /// false, disables only the given version, expiring it now, and returns the version string
        /// from the response.
        /// </summary>
        private string DeleteCertificateFromVault(string key, string version, bool physical)
        {
            using (var client = GetKeyVaultClient(out var baseUrl))
            {
                if (physical)
                {
                    client.DeleteCertificateAsync(baseUrl, key).Wait();
                    return null;
                }

                return client.UpdateCertificateAsync(baseUrl, key, version, null, new CertificateAttributes(false, null, DateTime.UtcNow)).Result.SecretIdentifier.Version;
            }
        }

        /// <summary>
        /// An empty key is a no-op, matching GetPasswordFromVault.
        /// </summary>
        private void DeletePasswordFromVault(string key)
        {
            if (string.IsNullOrEmpty(key)) return;

            using (var client = GetKeyVaultClient(out var baseUrl))
            {
                client.DeleteSecretAsync(baseUrl, key).Wait();
            }
        }

        /// <summary>
        /// Builds a new client on each call from settings stored for user 1 under
        /// "AzureKeyVaultPolicy"; callers dispose it. The token callback combines the client id and
        /// secret with the authority and resource supplied by the vault's challenge, so no token is
        /// requested until the first vault call.
        /// </summary>
        private KeyVaultClient GetKeyVaultClient(out string baseUrl)
        {
            var settings = _userController.Value.GetUserSettingsBehalfOfUser(1, "AzureKeyVaultPolicy");
            var clientId = settings["ClientId"];
            var clientSecret = settings["ClientSecret"];
            baseUrl = settings["BaseUrl"];

            return new KeyVaultClient(async (authority, resource, scope) =>
            {
                var credentials = new ClientCredential(clientId, clientSecret);
                var authContext = new AuthenticationContext(authority, null);

                var token = await authContext.AcquireTokenAsync(resource, credentials);

                return token.AccessToken;
            });
        }

        /// <summary>
        /// Forwards straight to the provider with no task logging or error wrapping.
        /// </summary>
        public void SetRequiresAuthorization(List<int> ids, bool required)
        {
            _dataProvider.Value.SetCertificatesRequiresAuthorization(ids, required);
        }
    }
}
