/*
 * Keeps certificate records in the database and the certificate files, with any passwords, in
 * Azure Key Vault, tying the two together through vault object names and versions stored on each
 * row. Most public operations open a task-manager task, record their parameters, do their database
 * and vault steps, and rethrow any failure through WriteError. A certificate's vault names are
 * built once at creation from its row id and owner's user name, then read back through
 * GetCertificateById, which many methods call first. Disabling and enabling change both the row's
 * deleted state and the vault version's Enabled flag, and write the returned version back to the
 * row. Vault clients are built fresh on each call from settings read through the user controller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Web;
using Azure.Identity;
using Azure.Security.KeyVault.Certificates;
using Azure.Security.KeyVault.Secrets;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Extensions;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.Documentation.Certificates;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Managers;
using ObjectNotFoundException = TalleRex.EnterpriseServer.Code.Common.Managers.ObjectNotFoundException;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Documentation.Access;
using TalleRex.EnterpriseServer.Code.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.Documentation.Certificate
{
    using Certificate = TalleRex.EnterpriseServer.Base.Documentation.Certificates.Certificate;

    public class CertificatesController : ICertificatesController
    {
        /// <summary>
        /// Log text for AddCertificate and UpdateCertificateWithTags: {0} is the certificate id and
        /// {1} is a summary of the description, privacy flag and tag texts.
        /// </summary>
        private const string CERTIFICATE_CREATED = "Certificate created (id = {0} data = {1})";
        private const string CERTIFICATE_UPDATED = "Certificate updated (id = {0} data = {1})";

        /// <summary>
        /// The Defer-wrapped dependencies are reached through .Value only at the point of use.
        /// </summary>
        private readonly Defer<ICertificatesLogController> _certificatesLogController;
        private readonly IDataProvider _dataProvider;
        private readonly SecurityContext _securityContext;
        private readonly Defer<ITaggedItemsController> _taggedItemsController;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        /// <summary>
        /// Each call to Create gives a fresh EF context, which the caller disposes.
        /// </summary>
        private readonly IDbContextFactory _contextFactory;
        private readonly Defer<IAccessItemsController> _accessItemsController;

        public CertificatesController(
            Defer<IUserController> userController,
            ITaskManager taskManager,
            IDataProvider dataProvider,
            Defer<ICertificatesLogController> certificatesLogController,
            Defer<ITaggedItemsController> taggedItemsController,
            SecurityContext securityContext,
            IDbContextFactory contextFactory, 
            Defer<IAccessItemsController> accessItemsController)
        {
            _accessItemsController = accessItemsController;
            _securityContext = securityContext;
            _contextFactory = contextFactory;
            _taggedItemsController = taggedItemsController;
            _certificatesLogController = certificatesLogController;
            _dataProvider = dataProvider;
            _taskManager = taskManager;
            _userController = userController;
        }

        /// <summary>
        /// Asks the provider for one page of a user's certificates, passing the current user as the
        /// actor and userId as the owner. The reader holds two result sets: first a single row with
        /// the total count, then the page rows mapped to Certificate. They must be read in that
        /// order. Access status is added to each item only when fillUserAccess is set.
        /// </summary>
        public CertificatesPaged GetCertificatesPaged(int userId, string filterColumn,
            string filterValue, string sortColumn, int startRow, int maximumRows, TaggedItem[] tags, bool showDeleted, bool fillUserAccess = false)
        {
            using (_taskManager.StartTask("Certificates", "GET_CERTIFICATES_PAGED"))
            {
                _taskManager.WriteParameter("USER_ID", userId);
                try
                {
                    var result = new CertificatesPaged();
                    using (var reader = _dataProvider.GetCertificatesPaged(_securityContext.User.UserId, userId, filterColumn, filterValue, sortColumn, startRow, maximumRows, tags, showDeleted))
                    {
                        // The return value of Read is not checked, so the first result set must
                        // contain the count row.
                        reader.Read();
                        result.Count = (int)reader[0];
                        reader.NextResult();
                        result.Items = reader.CreateListFromDataReader<Certificate>().ToArray();
                    }
                    if (fillUserAccess)
                    {
                        _securityContext.FillUserAccessStatus(userId, result.Items, LinkedItemType.Certificate);
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    // WriteError returns the exception to throw, so the failure is recorded by the
                    // task before it propagates.
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Counts the user's certificates that are not soft-deleted and whose expiry is later than
        /// the current UTC time. It uses its own short-lived EF context instead of the data
        /// provider.
        /// </summary>
        public async Task<int> GetActiveCertificatesCountByUserId(int userId)
        {
            await using var esContext = _contextFactory.Create();
            return await esContext.Certificates
                .CountAsync(c => c.UserId == userId && c.DeletedAt == null && c.Expires > DateTime.UtcNow);
        }

        /// <summary>
        /// The days value goes straight to the provider, which chooses the certificates that are
        /// due for renewal.
        /// </summary>
        public List<Certificate> GetCertificatesToRenew(int days)
        {
            using (_taskManager.StartTask("Certificates", "GET_CERTIFICATES_TO_RENEW"))
            {
                try
                {
                    return _dataProvider.GetCertificatesToRenew(days);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Creates a certificate in stages. First the tags are normalized and each one is checked
        /// for write access. Then the row is inserted. Then the file, and the password if there is
        /// one, are stored in the vault under names built from the new id. Then those names and the
        /// version are saved on the row, and a log entry is written. Last, the expiry and subject
        /// are read back from the vault. A failure in the vault stage removes the row before the
        /// exception is rethrown.
        /// </summary>
        public int AddCertificate(string description, bool isPrivate, int userId,
            TagItemModel[] tagTypes, LinkedItemType linkedItemType, DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy, byte[] cert, string password)
        {
            var normalizedTagTypes = TagItemModelNormalizer.Normalize(tagTypes);
            using (var task = _taskManager.StartTask("Certificates", "ADD_CERTIFICATE"))
            {
                _taskManager.WriteParameter("USER_ID", userId);
                _taskManager.WriteParameter("DESCRIPTION", description);
                _taskManager.WriteParameter("IS_PRIVASTE", isPrivate);
                // The tags are recorded as comma-separated "id:type" pairs, for example "5:2,9:1".
                _taskManager.WriteParameter("TAG_TYPES", string.Join(",", normalizedTagTypes.Select(tt => $"{tt.Id}:{tt.TagTypeInt}")));
                _taskManager.WriteParameter("TAG_ITEM_TYPE", linkedItemType);
                _taskManager.WriteParameter("CREATED_BY", createdBy);
                _taskManager.WriteParameter("UPDATED_BY", updatedBy);
                try
                {
                    // ValidateTagWrite takes the factory wrapped in a Defer, so the field is
                    // wrapped here.
                    var dataContextDeferred = new Defer<IDbContextFactory>(() => _contextFactory);
                    // Every tag is checked before the insert, so a tag the user may not write
                    // stops the call before anything is stored.
                    foreach (var tagTypeModel in normalizedTagTypes)
                        DocumentationAccessHelper.ValidateTagWrite(dataContextDeferred, userId, tagTypeModel.TagType, tagTypeModel.Id, linkedItemType);

                    // The normalized tags reach the provider as serialized XML, not as rows.
                    var selectedTags = XmlHelper.Serialize(normalizedTagTypes);

                    var result = 0;
                    using (var reader = _dataProvider.AddCertificate(description, isPrivate, userId,
                        selectedTags, (int)linkedItemType, createdDate, updatedDate, createdBy, updatedBy))
                    {
                        reader.Read();
                        // The insert returns the new certificate id in the first column of its
                        // first row. Both vault key names depend on this id.
                        result = (int)reader[0];
                    }
                    string key;
                    string version;
                    string passwordKey = null;
                    try
                    {
                        var user = _userController.Value.GetUser(userId).UserName;
                        key = GetVaultKey(result, user);
                        // Passing a null version means no earlier vault version is disabled, since
                        // a new certificate has none.
                        version = SetCertificateToVault(key, cert, null, password);
                        if (!string.IsNullOrEmpty(password))
                        {
                            passwordKey = GetVaultPasswordKey(result, user);
                            SetPasswordToVault(passwordKey, password);
                        }
                    }
                    catch
                    {
                        // The row was inserted before the vault work, so it is hard-deleted here
                        // (physical = true) so that no row is left without a vault object. The
                        // original exception is then rethrown.
                        _dataProvider.DeleteDocCertificate(result, true);
                        throw;
                    }
                    // passwordKey stays null when no password was given, so the row records no
                    // password secret.
                    _dataProvider.SetCertificateObjectNameAndVersion(result, key, passwordKey, version);
                    // Each tag text is cut to 200 characters before it goes into the log line.
                    var properties = $"Text: {description}, Is Private: {isPrivate}, Tag Types: {string.Join(", ", normalizedTagTypes.Select(t => t.Text.Truncate(200)))}";
                    _certificatesLogController.Value.AddCertificateLog(createdBy, result, createdDate, string.Format(CERTIFICATE_CREATED, result, properties));
                    // This runs after the key is saved on the row. It fetches the imported
                    // certificate and stores its expiry, subject and alternative names on the row.
                    // The returned object is not used here.
                    UpdateCertificateAttrs(result, key);
                    return result;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Soft-deletes the row (physical = false), then disables the row's current version in the
        /// vault and saves the version that comes back. The log entry goes through TryLog.
        /// </summary>
        public void DisableCertificate(int id)
        {
            using (_taskManager.StartTask("Certificates", "DISABLE_CERTIFICATE"))
            {
                _taskManager.WriteParameter("CERTIFICATE_ID", id);
                try
                {
                    // GetCertificateById throws when the current user gets no row for this id, so
                    // nothing is changed in that case.
                    var cert = GetCertificateById(id);
                    _dataProvider.DeleteDocCertificate(id, false);
                    // When the row has no vault object name, DeleteCertificateFromVault returns
                    // the stored version unchanged. That version is then written back as it was.
                    var newVersion = DeleteCertificateFromVault(cert.ObjectName, _dataProvider.GetCertificateVersion(id), false);
                    _dataProvider.SetCertificateVersion(id, newVersion);
                    DocumentationLogEntries.TryLog(_taskManager, () => _certificatesLogController.Value.AddCertificateLog(_securityContext.User.UserId, id, DateTime.UtcNow, "Certificate was disabled"));
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Reverses DisableCertificate. It undeletes the row, re-enables the stored vault version,
        /// saves the version that comes back, and logs the change.
        /// </summary>
        public void EnableCertificate(int id)
        {
            using (_taskManager.StartTask("Certificates", "ENABLE_CERTIFICATE"))
            {
                _taskManager.WriteParameter("CERTIFICATE_ID", id);
                try
                {
                    var cert = GetCertificateById(id);
                    _dataProvider.UndeleteCertificate(id);
                    var newVersion = EnableCertificateToVault(cert.ObjectName, _dataProvider.GetCertificateVersion(id));
                    _dataProvider.SetCertificateVersion(id, newVersion);
                    DocumentationLogEntries.TryLog(_taskManager, () => _certificatesLogController.Value.AddCertificateLog(_securityContext.User.UserId, id, DateTime.UtcNow, "Certificate was enabled"));
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Hard-deletes a certificate. It starts deleting the vault certificate, then the password
        /// secret, and removes the row last. A vault error other than not-found is rethrown before
        /// the row is touched, so the row stays.
        /// </summary>
        public void DeleteCertificate(int id)
        {
            using (_taskManager.StartTask("Certificates", "DELETE_CERTIFICATE"))
            {
                _taskManager.WriteParameter("CERTIFICATE_ID", id);
                try
                {
                    var cert = GetCertificateById(id);
                    DeleteCertificateFromVault(cert.ObjectName, _dataProvider.GetCertificateVersion(id), true);
                    DeletePasswordFromVault(cert.PasswordName);
                    _dataProvider.DeleteDocCertificate(id, true);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        public Certificate GetCertificateById(int id)
        {
            // Looks up the certificate with the current user as the actor, so access rules in the
            // provider apply to the caller.
            return GetCertificateByIdAndActorId(id, _securityContext.User.UserId);
        }

        /// <summary>
        /// The provider returns one row per tag, and each row repeats the certificate's own
        /// columns. The certificate's fields are taken from the first row, and the tag list is
        /// built from all rows. If no rows come back, First throws InvalidOperationException, which
        /// goes out through WriteError.
        /// </summary>
        public Certificate GetCertificateByIdAndActorId(int id, int actorId)
        {
            using (_taskManager.StartTask("Certificates", "GET_CERTIFICATE_BY_ID"))
            {
                _taskManager.WriteParameter("CERTIFICATE_ID", id);
                try
                {
                    var certificateTags = _dataProvider.GetCertificateById(actorId, id).CreateListFromDataReader<CertificateTag>().ToArray();
                    var certificateTag = certificateTags.First();
                    // A creator whose lookup returns null is shown as an empty string, not null.
                    var createdBy = ((UserInfo)_userController.Value.GetUserInternally(certificateTag.CreatedBy))?.UserName ?? string.Empty;
                    // A second user lookup is made only when the updater differs from the creator.
                    // Otherwise the creator's name is reused.
                    var updatedBy = certificateTag.CreatedBy != certificateTag.UpdatedBy
                        ? ((UserInfo)_userController.Value.GetUserInternally(certificateTag.UpdatedBy))?.UserName ??
                          string.Empty
                        : createdBy;
                    // Nullable columns fall back to defaults: Id and UserId become 0, and
                    // IsPrivate becomes false.
                    var result = new Certificate
                    {
                        Id = certificateTag.Id ?? 0,
                        CreatedDate = certificateTag.CreatedDate,
                        IsPrivate = certificateTag.IsPrivate ?? false,
                        UserId = certificateTag.UserId ?? 0,
                        Description = certificateTag.Description,
                        UserName = certificateTag.UserName,
                        CreatedBy = certificateTag.CreatedBy,
                        CreatedByUsername = createdBy,
                        UpdatedBy = certificateTag.UpdatedBy,
                        UpdatedByUsername = updatedBy,
                        TagItemModels = new List<TaggedItem>(),
                        ObjectName = certificateTag.ObjectName,
                        PasswordName = certificateTag.PasswordName,
                        UpdatedDate = certificateTag.UpdatedDate,
                        Expires = certificateTag.Expires,
                        Subject = certificateTag.Subject,
                        SubjectAlternativeNames = certificateTag.SubjectAlternativeNames,
                    };
                    // If the expiry or subject is missing and the row has a vault name, they are
                    // read from the vault here. UpdateCertificateAttrs also saves them on the row,
                    // so later reads find them in the database without calling the vault again.
                    if ((result.Expires == null || result.Subject == null) && !string.IsNullOrEmpty(result.ObjectName)) {
                        var keyResult = UpdateCertificateAttrs(id, result.ObjectName);
                        result.Expires = keyResult.Expires;
                        result.Subject = keyResult.Subject;
                        result.SubjectAlternativeNames = keyResult.SubjectAlternativeNames;
                    }
                    // One TaggedItem is added per row. A row whose tag columns are null still adds
                    // an entry, with Id 0 and a TagType cast from -1.
                    foreach (var certTag in certificateTags)
                        result.TagItemModels.Add(new TaggedItem
                        {
                            Id = certTag.TaggedItemId ?? 0,
                            TagType = (TagType)(certTag.TagTypeInt ?? -1),
                            UserId = certTag.UserId ?? 0,
                            LinkedItemType = (LinkedItemType)(certTag.TagItemTypeInt ?? 0),
                            CreatedDate = certTag.CreatedDate,
                            LinkedItemId = certTag.TagItemId ?? 0,
                            TagTypeId = certTag.TagTypeId ?? 0,
                            TagTypeName = certTag.TagTypeName,
                        });
                    return result;
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Returns the version history, newest first. A row with no vault name uses the history
        /// stored in the database. Otherwise every certificate version listed by Key Vault for the
        /// object name is mapped to a CertificateHistory.
        /// </summary>
        public CertificateHistory[] GetCertificatesHistory(int id)
        {
            var cert = GetCertificateById(id);
            if (string.IsNullOrWhiteSpace(cert.ObjectName))
            {
                return _dataProvider.GetCertificatesHistory(id).OrderByDescending(history => history.Created)
                    .ToArray();
            }
            var certificateClient = GetCertKeyVaultClient(out _);
            var result = new List<CertificateHistory>();
            foreach (var certProperty in certificateClient.GetPropertiesOfCertificateVersions(cert.ObjectName))
            {
                result.Add(new CertificateHistory
                {
                    Version = certProperty.Id.ToString().Split('/', StringSplitOptions.None).Last(),
                    Updated = certProperty.UpdatedOn?.DateTime,
                    Enabled = certProperty.Enabled,
                    Created = certProperty.CreatedOn?.DateTime,
                    Expires = certProperty.ExpiresOn?.DateTime,
                    NotBefore = certProperty.NotBefore?.DateTime,
                    RecoveryLevel = certProperty.RecoveryLevel
                });
            }
            // With the default nullable comparer, versions with no Created date sort last when
            // ordered descending.
            return result.OrderByDescending(o => o.Created).ToArray();
        }

        /// <summary>
        /// Updates a certificate's file, password and row. New file bytes are imported as a new
        /// vault version, and the previously stored version is disabled. Without new bytes, the
        /// stored version is kept. Then the password secret is set, created or removed, and the row
        /// is updated last with the version chosen here.
        /// </summary>
        public void UpdateCertificate(int certificateId, string description, bool isPrivate, int userId,
            DateTime createdDate, DateTime updatedDate, int updatedBy, byte[] cert, string password)
        {
            using (_taskManager.StartTask("Certificates", "UPDATE_CERTIFICATE"))
            {
                _taskManager.WriteParameter("CERTIFICATE_ID", certificateId);
                _taskManager.WriteParameter("USER_ID", userId);
                _taskManager.WriteParameter("DESCRIPTION", description);
                _taskManager.WriteParameter("IS_PRIVASTE", isPrivate);
                _taskManager.WriteParameter("UPDATED_BY", updatedBy);
                try
                {
                    var cm = GetCertificateById(certificateId);
                    // When the incoming password is "********", the file is imported with the
                    // password already in the vault, not with that literal value. For example,
                    // re-uploading a file with "********" reuses the stored secret.
                    var version = cert != null && cert.Length > 0
                        ? SetCertificateToVault(cm.ObjectName, cert,
                            _dataProvider.GetCertificateVersion(certificateId), password == "********" ? GetPasswordFromVault(cm.PasswordName) : password)
                        : _dataProvider.GetCertificateVersion(certificateId);
                    // Expiry, subject and alternative names are refreshed only after a new file
                    // has been imported.
                    if (cert != null && cert.Length > 0)
                    {
                        UpdateCertificateAttrs(certificateId, cm.ObjectName);
                    }
                    // Password cases: any other non-empty value overwrites the existing secret, or
                    // creates one when the row has none. "********" leaves the secret as it is. An
                    // empty value deletes the existing secret and clears its name on the row.
                    if (!string.IsNullOrEmpty(password))
                    {
                        if (password != "********")
                        {
                            if (!string.IsNullOrEmpty(cm.PasswordName))
                            {
                                SetPasswordToVault(cm.PasswordName, password);
                            }
                            else
                            {
                                // The new secret name uses the same id-and-user-name scheme as at
                                // creation, using the userId passed in.
                                var user = _userController.Value.GetUser(userId).UserName;
                                var key = GetVaultPasswordKey(certificateId, user);
                                SetPasswordToVault(key, password);
                                _dataProvider.SetCertificatePasswordName(certificateId, key);
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(cm.PasswordName))
                    {
                        DeletePasswordFromVault(cm.PasswordName);
                        _dataProvider.SetCertificatePasswordName(certificateId, null);
                    }
                    _dataProvider.UpdateCertificate(certificateId, description, isPrivate, userId,
                        createdDate, updatedDate, updatedBy, version);
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Edits a certificate from a form. It keeps the stored owner and creation date,
        /// HTML-decodes the description, and uses one UTC timestamp for the row, the new tags and
        /// the log. Tags are replaced completely: all certificate tags for this id are deleted,
        /// then the normalized selection is added again.
        /// </summary>
        public void UpdateCertificateWithTags(int certificateId, string description, bool isPrivate,
            TagItemModel[] selectedTags, int updatedBy, byte[] cert, string password)
        {
            var normalizedTagTypes = TagItemModelNormalizer.Normalize(selectedTags);
            using (var task = _taskManager.StartTask("Certificates", "UPDATE_CERTIFICATE_WITH_TAGS"))
            {
                _taskManager.WriteParameter("CERTIFICATE_ID", certificateId);
                _taskManager.WriteParameter("DESCRIPTION", description);
                _taskManager.WriteParameter("IS_PRIVASTE", isPrivate);
                try
                {
                    var cert2 = GetCertificateById(certificateId);
                    if (cert2 == null)
                        throw new ObjectNotFoundException($"Certificate with id = {certificateId} not found.");
                    // One timestamp is shared, so the row's updated date, the tags' created dates
                    // and the log entry all match.
                    var now = DateTime.UtcNow;
                    UpdateCertificate(cert2.Id, HttpUtility.HtmlDecode(description), isPrivate,
                        cert2.UserId, cert2.CreatedDate, now, updatedBy, cert, password);

                    // Removing every existing tag first means a tag left out of selectedTags is
                    // dropped, not kept.
                    _taggedItemsController.Value.DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(cert2.Id,
                        (int)LinkedItemType.Certificate);

                    foreach (var tagTypeModel in normalizedTagTypes)
                        _taggedItemsController.Value.AddTaggedItem(cert2.UserId, (int)tagTypeModel.TagType,
                            tagTypeModel.Id, (int)LinkedItemType.Certificate, certificateId, now, tagTypeModel.Text);
                    // The log records the description as it was received, not the HTML-decoded
                    // text saved on the row.
                    var properties = $"Text: {description}, Is Private: {isPrivate}, Tag Types: {string.Join(", ", normalizedTagTypes.Select(t => t.Text.Truncate(200)))}";
                    _certificatesLogController.Value.AddCertificateLog(updatedBy, certificateId, now, string.Format(CERTIFICATE_UPDATED, certificateId, properties));
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Logs the request first, then reads the current certificate file from the vault. With
        /// addPassword, the file is re-exported protected by the stored password. If there is no
        /// stored password, the bytes are returned as read.
        /// </summary>
        public byte[] GetCertificateValueById(int id, bool addPassword = true)
        {
            var cert = GetCertificateById(id);
            // When there is no current user, user id 1 is recorded as the actor.
            _certificatesLogController.Value.AddCertificateLog(_securityContext.User?.UserId ?? 1, id, DateTime.UtcNow, 
                $"Current certificate value (version: {cert.Version}) requested from Vault");
            var result = GetCertificateFromVault(cert.ObjectName);
            if (!addPassword) {
                return result;
            }
            return AddPasswordToPfx(result, GetPasswordFromVault(cert.PasswordName));
        }

        public string GetPasswordValueById(int id, PasswordRequestType passwordRequestType)
        {
            var cert = GetCertificateById(id);
            // View and Copy each get their own log message. Any other request type gets the
            // generic "requested from Vault" text.
            var description = passwordRequestType switch
            {
                PasswordRequestType.View => $"The password was shown (version: {cert.Version})",
                PasswordRequestType.Copy => $"The password was copied to clipboard (version: {cert.Version})",
                _ => $"Current password value (version: {cert.Version}) requested from Vault",
            };
            _certificatesLogController.Value.AddCertificateLog(_securityContext.User?.UserId ?? 1, id, DateTime.UtcNow, description);
            return GetPasswordFromVault(cert.PasswordName);
        }

        /// <summary>
        /// Fetches a chosen historical version. It protects it with the certificate's current
        /// password secret, not a password linked to that version.
        /// </summary>
        public byte[] GetCertificateValueByIdVersion(int id, string version)
        {
            var cert = GetCertificateById(id);
            _certificatesLogController.Value.AddCertificateLog(_securityContext.User?.UserId ?? 1, id, DateTime.UtcNow, $"History certificate value (version: {version}) requested from Vault");
            return AddPasswordToPfx(GetCertificateFromVault(cert.ObjectName, version), GetPasswordFromVault(cert.PasswordName));
        }

        /// <summary>
        /// Sets the requires-authorization flag on a list of certificates. Every distinct id must
        /// pass the access check before anything changes. The ids whose IsPrivate value differs
        /// from the requested value are collected before the update, because afterwards every row
        /// would match. Only those ids get a log entry.
        /// </summary>
        public void SetRequiresAuthorization(List<int> ids, bool required)
        {
            ArgumentNullException.ThrowIfNull(ids, "ids");
            using (_taskManager.StartTask("Certificates", "SET_REQUIRES_AUTHORIZATION"))
            {
                _taskManager.WriteParameter("CERTIFICATE_IDS", string.Join(",", ids));
                _taskManager.WriteParameter("REQUIRES_AUTHORIZATION", required);
                foreach (int id in ids.Distinct())
                {
                    DocumentationAccessHelper.EnsureAccessToExistingItem(_securityContext, LinkedItemType.Certificate, id);
                }
                var changedIds = new List<int>();
                // When a peer turns the requirement on, the changed ids are needed to keep that
                // peer's access. Here they are computed outside TryLog, so a query failure stops
                // the call. In every other case they are needed only for logging and are computed
                // inside TryLog.
                if (required && _securityContext.User.IsPeer)
                {
                    changedIds = GetChangedIds();
                    _accessItemsController.Value.KeepAccessForPeerWhoClosed(LinkedItemType.Certificate, changedIds);
                }
                else DocumentationLogEntries.TryLog(_taskManager, () => changedIds = GetChangedIds());

                _dataProvider.SetCertificatesRequiresAuthorization(ids, required);

                foreach (int id in changedIds)
                    DocumentationLogEntries.TryLog(_taskManager, () => _certificatesLogController.Value.AddCertificateLog(_securityContext.User.UserId, id, DateTime.UtcNow, DocumentationLogEntries.RequiresAuthorizationChanged(required)));
                // The explicit return separates the method body from the local function below it.
                return;

                // Opens its own EF context. The ids.Contains filter is translated into an IN list
                // over the requested ids.
                List<int> GetChangedIds()
                {
                    using var esContext = _contextFactory.Create();
                    return esContext.Certificates.Where(c => ids.Contains(c.ID) && c.IsPrivate != required).Select(c => c.ID).ToList();
                }
            }
        }

        /// <summary>
        /// Removes every certificate the user owns, including soft-deleted ones, by reading them
        /// all as one page. A vault failure for one certificate is only written as a warning, and
        /// its row is still hard-deleted in the finally block. Errors from the outer block are
        /// recorded but not rethrown, so the call returns normally.
        /// </summary>
        public void DeleteAllUserCertificates(int userId)
        {
            using (_taskManager.StartTask("Certificates", "DELETE_ALL_CERTIFICATES_FOR_USER"))
            {
                _taskManager.WriteParameter("USER_ID", userId);

                try
                {
                    // Requesting Int32.MaxValue rows from row 0, with showDeleted = true and no
                    // filter or tags, returns the user's full list in a single page.
                    var res = GetCertificatesPaged(userId, "Description", null, "Description", 0, Int32.MaxValue, null, true);
                    foreach (var cert in res.Items)
                    {
                        try
                        {
                            DeleteCertificateFromVault(cert.ObjectName, _dataProvider.GetCertificateVersion(cert.Id), true);
                        }
                        catch (Exception ex)
                        {
                            _taskManager.WriteWarning("Failed to delete Certificate from vault: " + ex);
                        }
                        finally
                        {
                            _dataProvider.DeleteDocCertificate(cert.Id, true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Returns true only if the current user gets a row back for every id. If any id returns no
        /// row, or any exception occurs, the result is false. An empty array returns true.
        /// </summary>
        public bool CheckCertificatesAccess(int[] ids)
        {
            try
            {
                foreach (var id in ids)
                {
                    using var reader = _dataProvider.GetCertificateById(_securityContext.User.UserId, id);
                    if (!reader.Read())
                        return false;
                }
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Loads the PKCS#12 bytes with no password and as exportable, then exports them again as a
        /// PFX protected by the given password. A null or empty password returns the input bytes
        /// unchanged.
        /// </summary>
        private static byte[] AddPasswordToPfx(byte[] result, string password)
        { 
            if (string.IsNullOrEmpty(password)) return result;
            return X509CertificateLoader.LoadPkcs12(result, null, X509KeyStorageFlags.Exportable).Export(X509ContentType.Pfx, password);
        }

        /// <summary>
        /// Builds the vault certificate name from the id and the user name with '.', ',', ' ', '_'
        /// and '&amp;' removed. For example, id 42 and user name "ab.c d_e" give
        /// "Certificates-42-abcde".
        /// </summary>
        private static string GetVaultKey(int id, string userName)
            => $"Certificates-{id}-{userName.Replace(".", "").Replace(",", "").Replace(" ", "").Replace("_", "").Replace("&", "")}";

        /// <summary>
        /// Same scheme as GetVaultKey with the prefix "CertificatePasswrods-". For example, id 42
        /// and "ab.c d_e" give "CertificatePasswrods-42-abcde".
        /// </summary>
        private static string GetVaultPasswordKey(int id, string userName)
            => $"CertificatePasswrods-{id}-{userName.Replace(".", "").Replace(",", "").Replace(" ", "").Replace("_", "").Replace("&", "")}";

        /// <summary>
        /// Reads the latest certificate version, with its policy, for the key. It takes the expiry,
        /// the policy subject and the DNS alternative names, saves them on row id, and returns a
        /// Certificate that carries only these three values.
        /// </summary>
        private Certificate UpdateCertificateAttrs(int id, string key) {
            var cert = GetCertKeyVaultClient(out _).GetCertificate(key).Value;
            var expiresDateTime = cert?.Properties?.ExpiresOn?.DateTime;
            var subject = cert.Policy?.Subject;
            // DNS names are joined with ", ". When there are none, an empty string is stored, not
            // null.
            var subjectAlternativeNames = string.Join(", ", cert.Policy?.SubjectAlternativeNames?.DnsNames ?? new List<string>());
            _dataProvider.SetCertificateAttrs(id, expiresDateTime, subject, subjectAlternativeNames);
            return new Certificate
            {
                Expires = expiresDateTime,
                Subject = subject,
                SubjectAlternativeNames = subjectAlternativeNames,
            };
        }

        /// <summary>
        /// An empty key returns null without calling the vault, so certificates without a password
        /// pass null to AddPasswordToPfx.
        /// </summary>
        private string GetPasswordFromVault(string key)
        {
            if (string.IsNullOrEmpty(key)) return null;
            var secretClient = GetPasswordKeyVaultClient(out _);
            return secretClient.GetSecret(key).Value.Value;
        }

        /// <summary>
        /// Key Vault exposes a certificate's file as a secret with the same name. This method reads
        /// that secret for the given version (latest if null) and base64-decodes it. A disabled
        /// version is refused, so on that error the version is enabled, read again, and disabled
        /// again in the finally block, even if the second read fails.
        /// </summary>
        private byte[] GetCertificateFromVault(string key, string version = null)
        {
            var secretClient = GetPasswordKeyVaultClient(out _);
            try {
                var secret = secretClient.GetSecret(key, version);
                return Convert.FromBase64String(secret.Value.Value);
            }
            catch (global::Azure.RequestFailedException ex) when (ex.Message?.Contains("disabled secret") ?? false)
            {
                var certClient = GetCertKeyVaultClient(out var baseUrl);
                certClient.UpdateCertificateProperties(new CertificateProperties(GetVersionUrl(baseUrl, key, version))
                {
                    Enabled = true
                });
                try {
                    var secret2 = secretClient.GetSecret(key, version);
                    return Convert.FromBase64String(secret2.Value.Value);
                }
                finally {
                    certClient.UpdateCertificateProperties(new CertificateProperties(GetVersionUrl(baseUrl, key, version))
                    {
                        Enabled = false
                    });
                }
            }
        }

        /// <summary>
        /// Importing under an existing name adds a new version to that certificate. The password is
        /// used to open the uploaded file. When a previous version is given, it is disabled after
        /// the import. The method returns the new version id, which callers save on the row.
        /// </summary>
        private string SetCertificateToVault(string key, byte[] cert, string version, string password)
        {
            var client = GetCertKeyVaultClient(out var baseUrl);
            var newCert = client.ImportCertificate(new ImportCertificateOptions(key, cert)
            {
                Password = password
            });
            if (!string.IsNullOrEmpty(version))
            {
                client.UpdateCertificateProperties(new CertificateProperties(GetVersionUrl(baseUrl, key, version))
                {
                    Enabled = false
                });
            }
            return newCert.Value.Properties.Version;
        }

        /// <summary>
        /// SetSecret adds a new secret version under the key. The returned version is not used by
        /// the callers here.
        /// </summary>
        private string SetPasswordToVault(string key, string value)
        {
            var secretClient = GetPasswordKeyVaultClient(out _);
            var newSecret = secretClient.SetSecret(key, value);
            return newSecret.Value.Properties.Version;
        }

        /// <summary>
        /// Re-enables the given version and returns the version reported by the update, which is
        /// the one that was targeted.
        /// </summary>
        private string EnableCertificateToVault(string key, string version)
        {
            var client = GetCertKeyVaultClient(out var baseUrl);
            var cert = client.UpdateCertificateProperties(new CertificateProperties(GetVersionUrl(baseUrl, key, version))
            {
                Enabled = true
            });
            return cert.Value.Properties.Version;
        }

        private static Uri GetVersionUrl(string baseUrl, string key, string version)
        {
            // Adds a '/' after baseUrl only when it is missing. For key K and version V this gives
            // {base}/certificates/K/V. An empty version gives {base}/certificates/K.
            return new Uri($"{baseUrl}{(baseUrl.EndsWith("/") ? "" : "/")}certificates/{key}{(string.IsNullOrEmpty(version) ? "" : "/" + version)}");
        }

        /// <summary>
        /// In physical mode, it starts deleting the whole vault certificate and returns null.
        /// Otherwise it disables only the given version and returns the version the vault reports.
        /// A CertificateNotFound error is turned into a warning in both modes.
        /// </summary>
        private string DeleteCertificateFromVault(string key, string version, bool physical)
        {
            // A row without a vault object name has nothing in the vault to disable or delete.
            if (string.IsNullOrEmpty(key))
            {
                // A soft delete returns the version it was given, so callers write back the same
                // value. A physical delete returns null.
                return physical ? null : version;
            }
            var client = GetCertKeyVaultClient(out string baseUrl);
            if (physical)
            {
                try
                {
                    // StartDeleteCertificate only starts the delete operation. This method does
                    // not wait for it to finish.
                    client.StartDeleteCertificate(key);
                }
                catch (global::Azure.RequestFailedException ex)
                    when (ex.ErrorCode == "CertificateNotFound")
                {
                    _taskManager.WriteWarning($"Certificate '{key}' was already missing from the vault; skipping vault delete.");
                }
                return null;
            }
            try
            {
                var cert = client.UpdateCertificateProperties(new CertificateProperties(GetVersionUrl(baseUrl, key, version))
                {
                    Enabled = false
                });
                return cert.Value.Properties.Version;
            }
            catch (global::Azure.RequestFailedException ex)
                when (ex.ErrorCode == "CertificateNotFound")
            {
                _taskManager.WriteWarning($"Certificate '{key}' was already missing from the vault; skipping vault disable.");
                // A missing vault object keeps the stored version, so the row's version is left as
                // it was.
                return version;
            }
        }

        /// <summary>
        /// Starts deleting the password secret. An empty name does nothing, and a SecretNotFound
        /// error is written as a warning, not thrown.
        /// </summary>
        private void DeletePasswordFromVault(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            var client = GetPasswordKeyVaultClient(out _);
            try
            {
                client.StartDeleteSecret(key);
            }
            catch (global::Azure.RequestFailedException ex)
                when (ex.ErrorCode == "SecretNotFound")
            {
                _taskManager.WriteWarning($"Secret '{key}' was already missing from the vault; skipping vault delete.");
            }
        }

        /// <summary>
        /// Reads the client id, secret, tenant id and vault URL from the AZURE_KEY_VAULT_POLICY
        /// settings retrieved for user 1. It builds a new CertificateClient on every call, and also
        /// returns the URL for building version addresses.
        /// </summary>
        private CertificateClient GetCertKeyVaultClient(out string baseUrl)
        {
            var userSettings = _userController.Value.GetUserSettingsBehalfOfUser(1, UserSettings.AZURE_KEY_VAULT_POLICY);
            var clientId = userSettings[UserSettings.AZURE_KEY_VAULT_CLIENT_ID];
            var secret = userSettings[UserSettings.AZURE_KEY_VAULT_CLIENT_SECRET];
            var tenantId = userSettings[UserSettings.AZURE_KEY_VAULT_TENANT_ID];
            var url = userSettings[UserSettings.AZURE_KEY_VAULT_BASE_URL];
            var clientSecretCredential = new ClientSecretCredential(tenantId, clientId, secret);
            baseUrl = url;
            return new CertificateClient(new Uri(url), clientSecretCredential);
        }

        /// <summary>
        /// Uses the same settings and credential as GetCertKeyVaultClient, but builds a
        /// SecretClient. Certificate files and passwords are both read and written through it.
        /// </summary>
        private SecretClient GetPasswordKeyVaultClient(out string baseUrl)
        {
            var userSettings = _userController.Value.GetUserSettingsBehalfOfUser(1, UserSettings.AZURE_KEY_VAULT_POLICY);
            var clientId = userSettings[UserSettings.AZURE_KEY_VAULT_CLIENT_ID];
            var secret = userSettings[UserSettings.AZURE_KEY_VAULT_CLIENT_SECRET];
            var tenantId = userSettings[UserSettings.AZURE_KEY_VAULT_TENANT_ID];
            var url = userSettings[UserSettings.AZURE_KEY_VAULT_BASE_URL];
            var clientSecretCredential = new ClientSecretCredential(tenantId, clientId, secret);
            baseUrl = url;
            return new SecretClient(new Uri(url), clientSecretCredential);
        }
    }
}
