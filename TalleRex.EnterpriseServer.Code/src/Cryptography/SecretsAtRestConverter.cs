/*
 * Converts stored secrets in the database in place, one kind of record per step, and reports
 * counts and failures in a SecretsConversionResult. Convert reads the SQL encryption switch and
 * checks that the key round-trips before running the encryption steps. Hashing callback keys,
 * clearing one-time values and rewriting invitation codes run either way. Each step opens its own
 * context, selects candidate rows and passes them with a getter, setter and converter to
 * ConvertRows, which saves changed rows one at a time. The _result field is replaced at the start
 * of Convert and is written by Step, Fail and EncryptedOrNull, so those helpers rely on Convert
 * having set it first.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.AgentModel;
using TalleRex.EnterpriseServer.Base.PublicLinks;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Users;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.Cryptography
{
    /// <summary>
    /// Encrypts secrets that are still stored as plain text, hashes callback keys, clears one-time values and brings
    /// invitation codes to the current format.
    /// </summary>
    public class SecretsAtRestConverter
    {
        private readonly IDbContextFactory _dbContextFactory;

        private readonly ICryptoController _cryptoController;

        /// <summary>
        /// Result of the current Convert run; the step methods add their failures to it while they
        /// work.
        /// </summary>
        private SecretsConversionResult _result;

        public SecretsAtRestConverter(IDbContextFactory dbContextFactory, ICryptoController cryptoController)
        {
            _dbContextFactory = dbContextFactory;
            _cryptoController = cryptoController;
        }

        public SecretsConversionResult Convert()
        {
            // A fresh result per run, so counts and errors from an earlier call do not carry over.
            _result = new SecretsConversionResult();
            bool encryptionOn = false;
            // If reading the switch throws, the failure is recorded and encryption stays treated
            // as off.
            try { encryptionOn = _cryptoController.IsSQLEncryptionConverted(); } catch (Exception ex) { Fail("encryption switch", ex); }
            // EncryptionOff reflects only the switch as read; when the check below fails it stays
            // false while the encryption steps are still skipped.
            _result.EncryptionOff = !encryptionOn;
            // If the switch is on but its key does not work, nothing is encrypted, so say so in plain words and back off.
            string problem = encryptionOn ? CheckEncryption() : null;

            if (problem != null)
            {
                _result.Failed++;
                _result.Errors.Add("SQL encryption is on but not working, nothing was encrypted");
                encryptionOn = false;
            }

            // Each Step catches its own exception, so a failing kind of record counts as 0
            // converted and the following steps still run.
            if (encryptionOn)
            {
                _result.UserSettings = Step("user settings", ConvertUserSettings);
                _result.SystemSettings = Step("system settings", ConvertSystemSettings);
                _result.ServiceProperties = Step("service settings", ConvertServiceProperties);
                _result.AgentModels = Step("AI models", ConvertAgentModels);
                _result.WebDavPortalTokens = Step("WebDAV Portal tokens", ConvertWebDavPortalInstances);
                _result.ScheduleParameters = Step("schedule parameters", ConvertScheduleParameters);
                _result.DiagnosticBundlePincodes = Step("diagnostic bundle pincodes", ConvertDiagnosticBundlePincodes);
            }
            // Hashing, clearing and invitation rewriting need no working SQL key, so they run even
            // when encryption is off or broken.
            _result.OneTimeValues = Step("one-time values", ConvertOneTimeValues);
            _result.Invitations = Step("invitations", ConvertInvitations);
            return _result;
        }

        /// <summary>
        /// Returns null when the SQL key works. Otherwise it returns what is wrong in plain words.
        /// </summary>
        public string CheckEncryption()
        {
            try
            {
                // With the switch off there is nothing to check, so null is returned just as for a
                // working key.
                if (!_cryptoController.IsSQLEncryptionConverted())
                    return null;
                string probe = "probe-18056";
                // Round-trips a known value: encrypting and then decrypting must give back the
                // same text, or the key is reported as unusable.
                return _cryptoController.Decrypt(_cryptoController.Encrypt(probe)) == probe ? null
                    : "A value encrypted with the SQL key does not decrypt back to itself.";
            }
            catch (Exception ex)
            {
                return "SQL encryption is switched on but its key cannot be used (" + ex.GetType().Name +
                    "). If the database was moved to another SQL Server, restore the encryption key "
                    + "(Settings > System settings > Security).";
            }
        }

        /// <summary>
        /// Returns the step's count, or 0 after recording the exception through Fail.
        /// </summary>
        private int Step(string name, Func<int> step)
        {
            try { return step(); }
            catch (Exception ex) { Fail(name, ex); return 0; }
        }

        private void Fail(string what, Exception ex)
        {
            _result.Failed++;
            // Failed counts every failure, but at most five messages are kept; the limit counts
            // messages added anywhere in the run.
            if (_result.Errors.Count < 5)
                _result.Errors.Add(what + ": " + ex.GetType().Name);
        }

        /// <summary>
        /// The stored value encrypted, or null when it needs no conversion or cannot be encrypted.
        /// </summary>
        private string EncryptedOrNull(string stored)
        {
            try
            {
                // A false result from TryEncryptPlainStored is turned into null, which tells
                // ConvertRows to leave the row untouched.
                return CryptoUtils.TryEncryptPlainStored(stored, _cryptoController, out string encrypted) ? encrypted : null;
            }
            catch (Exception ex)
            {
                // An encryption error on one value is counted and yields null, so the caller skips
                // that value and goes on with the rest.
                _result.Failed++;
                if (_result.Errors.Count < 5)
                    _result.Errors.Add("a value could not be encrypted: " + ex.GetType().Name);
                return null;
            }
        }

        /// <summary>
        /// Works the given rows and saves every one the converter changes. Each row is reloaded before it is written
        /// and detached afterwards.
        /// </summary>
        private int ConvertRows<T>(EnterpriseServerContext dbContext, IEnumerable<T> rows, Func<T, string> get, Action<T, string> set, Func<T, string, string> convert) where T : class
        {
            int converted = 0;
            // The query is materialised first so that saving rows inside the loop does not run
            // against an open result set.
            foreach (T row in rows.ToList())
            {
                try
                {
                    string stored = get(row);
                    string encrypted = convert(row, stored);
                    // Null from the converter means nothing to change; the finally block still
                    // detaches the row.
                    if (encrypted == null)
                        continue;
                    // A save by someone else since the query ran must not be written over, so the value is re-read
                    // from the database and the row is skipped when it changed or is gone.
                    var entry = dbContext.Entry(row);
                    entry.Reload();
                    // Example: a value read as "abc" is encrypted, but after Reload the column
                    // holds "xyz" or the row was deleted; either way nothing is written.
                    if (entry.State == EntityState.Detached || get(row) != stored)
                        continue;
                    set(row, encrypted);
                    // Saving after each row keeps a failure on one row from undoing the others,
                    // and only this row has pending changes because earlier rows were detached.
                    dbContext.SaveChanges();
                    converted++;
                }
                catch (DbUpdateConcurrencyException)
                {
                    // The row was saved by someone else since the query ran.
                }
                catch (Exception ex)
                {
                    Fail("a row could not be converted", ex);
                }
                finally
                {
                    // Detaching every row keeps the change tracker small and stops a failed change
                    // from being sent again by the next row's SaveChanges.
                    dbContext.Entry(row).State = EntityState.Detached;
                }
            }
            return converted;
        }

        private int ConvertUserSettings()
        {
            // Keeps the part after the first dot, so "X.Key" becomes "Key"; a name without a dot
            // stays whole because IndexOf gives -1 and the substring starts at 0.
            var names = UserSettings.EncryptedPropertyList().Select(entry => entry.Substring(entry.IndexOf('.') + 1)).Where(UserSettings.IsSecretKey).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            using EnterpriseServerContext dbContext = _dbContextFactory.Create();
            // The database filter narrows by property name only; whether the name is encrypted for
            // that settings group is then decided in memory per row.
            IEnumerable<UserSettingsEntity> rows = dbContext.UserSettings.Where(row => row.PropertyValue != null && names.Contains(row.PropertyName)).AsEnumerable().Where(row => new UserSettings { SettingsName = row.SettingsName }.IsEncrypted(row.PropertyName));
            return ConvertRows(dbContext, rows, row => row.PropertyValue, (row, value) => row.PropertyValue = value, (_, stored) => EncryptedOrNull(stored));
        }

        private int ConvertSystemSettings()
        {
            // Only the property names go into the query; the exact settings-name and property pair
            // is checked in memory afterwards.
            var names = SystemController.EncryptedSince18056.Select(key => key.Item2).Distinct().ToList();
            using EnterpriseServerContext dbContext = _dbContextFactory.Create();
            IEnumerable<SystemSettingsEntity> rows = dbContext.SystemSettings.Where(row => row.PropertyValue != null && names.Contains(row.PropertyName)).AsEnumerable().Where(row => SystemController.IsEncryptedSince18056(row.SettingsName, row.PropertyName));
            return ConvertRows(dbContext, rows, row => row.PropertyValue, (row, value) => row.PropertyValue = value, (_, stored) => EncryptedOrNull(stored));
        }

        private int ConvertAgentModels()
        {
            using EnterpriseServerContext dbContext = _dbContextFactory.Create();
            IQueryable<AgentModelsEntity> rows = dbContext.AgentModels.Where(row => row.AgentModelEndpointsData != null);
            return ConvertRows(dbContext, rows, row => row.AgentModelEndpointsData, (row, value) => row.AgentModelEndpointsData = value, (_, stored) =>
            {
                // A stored null JSON value deserializes to null, and the loop then treats it as an
                // empty array.
                AgentModelEndpoint[] endpoints = JsonConvert.DeserializeObject<AgentModelEndpoint[]>(stored);
                bool changed = false;
                foreach (AgentModelEndpoint endpoint in endpoints ?? Array.Empty<AgentModelEndpoint>())
                {
                    string encrypted = EncryptedOrNull(endpoint.ApiKey);
                    if (encrypted != null)
                    {
                        endpoint.ApiKey = encrypted;
                        changed = true;
                    }
                }
                // Example: with two endpoints, one plain and one already encrypted, only the plain
                // key is replaced, but the whole array is re-serialized; with no change the row is
                // skipped.
                return changed ? JsonConvert.SerializeObject(endpoints) : null;
            });
        }

        private int ConvertServiceProperties()
        {
            var names = ServiceSettingSecretNames.EncryptedSince18056Names;
            using EnterpriseServerContext dbContext = _dbContextFactory.Create();
            // As with the other settings tables, SQL narrows by name and the in-memory filter
            // applies the exact rule.
            IEnumerable<ServicePropertiesEntity> rows = dbContext.ServiceProperties.Where(row => row.PropertyValue != null && names.Contains(row.PropertyName)).AsEnumerable().Where(row => ServiceSettingSecretNames.IsEncryptedSince18056(row.PropertyName));
            return ConvertRows(dbContext, rows, row => row.PropertyValue, (row, value) => row.PropertyValue = value, (_, stored) => EncryptedOrNull(stored));
        }

        private int ConvertWebDavPortalInstances()
        {
            using EnterpriseServerContext dbContext = _dbContextFactory.Create();
            // Every portal row is a candidate; EncryptedOrNull decides for each token whether it
            // needs encrypting.
            return ConvertRows(dbContext, dbContext.WebDavPortalInstances, row => row.AccessToken, (row, value) => row.AccessToken = value, (_, stored) => EncryptedOrNull(stored));
        }

        /// <summary>
        /// Secret schedule parameters are found by their task and data type, encrypted and marked with a prefix. A value
        /// that would no longer fit the column of 1000 characters is left as it is.
        /// </summary>
        private int ConvertScheduleParameters()
        {
            using EnterpriseServerContext dbContext = _dbContextFactory.Create();
            IQueryable<ScheduleEntity> schedules = dbContext.Schedule.AsNoTracking();

            // Maps each schedule to its task so the parameter rows, which carry only the schedule
            // ID, can be matched to a task.
            Dictionary<int, string> taskOfSchedule = schedules.Select(s => new { s.ScheduleID, s.TaskID }).ToDictionary(s => s.ScheduleID, s => s.TaskID);
            IQueryable<ScheduleTaskParametersEntity> parameterRows = dbContext.ScheduleTaskParameters.AsNoTracking();
            // Keys are upper-cased so the lookup below ignores case; two rows with the same
            // upper-cased key make ToDictionary throw, which fails this step.
            Dictionary<(string, string), string> dataTypes = parameterRows.Select(p => new { p.TaskID, p.ParameterID, p.DataTypeID }).ToDictionary(p => (p.TaskID.ToUpperInvariant(), p.ParameterID.ToUpperInvariant()), p => p.DataTypeID);

            // Empty values and values already carrying the "enc1:" prefix are excluded in SQL; a
            // parameter whose schedule has no task, or whose data type is unknown (passed as
            // null), is decided by IsSecret.
            IEnumerable<ScheduleParametersEntity> rows = dbContext.ScheduleParameters.Where(p => p.ParameterValue != null && p.ParameterValue != "" && !p.ParameterValue.StartsWith("enc1:")).AsEnumerable().Where(p => taskOfSchedule.TryGetValue(p.ScheduleID, out string taskID) && ScheduleSecretParameters.IsSecret(taskID, p.ParameterID, dataTypes.TryGetValue((taskID.ToUpperInvariant(), p.ParameterID.ToUpperInvariant()), out string dataTypeID) ? dataTypeID : null));
            return ConvertRows(dbContext, rows, row => row.ParameterValue, (row, value) => row.ParameterValue = value, (_, stored) =>
            {
                string encrypted = EncryptedOrNull(stored);
                // Example: a 996-character ciphertext plus the 5-character prefix makes 1001, over
                // the 1000 limit, so the value is left as plain text.
                return encrypted != null && "enc1:".Length + encrypted.Length <= 1000 ? "enc1:" + encrypted : null;
            });
        }

        private int ConvertDiagnosticBundlePincodes()
        {
            using EnterpriseServerContext dbContext = _dbContextFactory.Create();
            // Null and empty pincodes are excluded so only stored codes are encrypted.
            IQueryable<DeviceDiagnosticBundlesEntity> rows = dbContext.DeviceDiagnosticBundles.Where(b => b.DownloadPincode != null && b.DownloadPincode != "");
            return ConvertRows(dbContext, rows, row => row.DownloadPincode, (row, value) => row.DownloadPincode = value, (_, stored) => EncryptedOrNull(stored));
        }

        private int ConvertOneTimeValues()
        {
            using EnterpriseServerContext dbContext = _dbContextFactory.Create();
            // Callback keys are hashed, not encrypted, and pin and auth codes are set to null; the
            // four counts are added together and all share one context.
            return ConvertRows(dbContext, dbContext.VerifiedIdCredentials.Where(r => r.CallbackApiKey != null && r.CallbackApiKey != ""), row => row.CallbackApiKey, (row, value) => row.CallbackApiKey = value, (_, stored) => CallbackApiKeyOrNull(stored))
                + ConvertRows(dbContext, dbContext.VerifiedIdPresentations.Where(r => r.CallbackApiKey != null && r.CallbackApiKey != ""), row => row.CallbackApiKey, (row, value) => row.CallbackApiKey = value, (_, stored) => CallbackApiKeyOrNull(stored))
                + ClearRows(dbContext, dbContext.VerifiedIdCredentials.Where(r => r.PinCode != null), row => row.PinCode = null)
                + ClearRows(dbContext, dbContext.DomainRegistrarDomains.Where(r => r.AuthCode != null), row => row.AuthCode = null);
        }

        /// <summary>
        /// The hashed form of a stored callback key, null when it is empty or already hashed.
        /// </summary>
        internal static string CallbackApiKeyOrNull(string stored)
        {
            // Returning null for a key that is already hashed means a second run changes nothing.
            return !string.IsNullOrEmpty(stored) && !VerifiedIdService.IsHashedCallbackApiKey(stored) ? VerifiedIdService.HashCallbackApiKey(stored) : null;
        }

        /// <summary>
        /// Clears the value of every given row, saving row by row.
        /// </summary>
        private int ClearRows<T>(EnterpriseServerContext dbContext, IEnumerable<T> rows, Action<T> clear) where T : class
        {
            int converted = 0;
            // Unlike ConvertRows, rows are neither reloaded nor compared before the value is
            // cleared.
            foreach (T row in rows.ToList())
            {
                try
                {
                    clear(row);
                    dbContext.SaveChanges();
                    converted++;
                }
                catch (Exception ex)
                {
                    // Detaching after a failure drops the pending change so it is not retried by
                    // the next row's SaveChanges.
                    dbContext.Entry(row).State = EntityState.Detached;
                    Fail("a row could not be cleared", ex);
                }
            }
            return converted;
        }

        private int ConvertInvitations()
        {
            // Private cache passed to VerifyPassword for this run only; it is disposed when the
            // method returns.
            using var cache = new Microsoft.Extensions.Caching.Memory.MemoryCache(new Microsoft.Extensions.Caching.Memory.MemoryCacheOptions());
            using EnterpriseServerContext dbContext = _dbContextFactory.Create();
            // Caches each looked-up user by name, case-insensitively, including misses stored as
            // null, so each username hits the database at most once.
            var accounts = new Dictionary<string, (string Username, string Password, string Salt)?>(StringComparer.OrdinalIgnoreCase);
            string resolve(string stored, bool expired)
            {
                // Returning null leaves codes that are empty or already in the current format
                // unchanged.
                if (string.IsNullOrEmpty(stored) || InviteCodes.IsCurrentFormat(stored))
                    return null;
                string code = CryptoUtils.DecryptOrPlain(stored, _cryptoController);
                // Splits at the last '&'; example: "alice&xyz" gives split 5, username "alice" and
                // signature "xyz".
                int split = code?.LastIndexOf('&') ?? -1;
                // With no '&', a leading '&' (split 0) or a trailing '&', the code cannot be
                // parsed and the row is left unchanged.
                if (split <= 0 || split == code.Length - 1)
                    return null;
                string username = code.Substring(0, split);
                // An expired code only needs the username, so it becomes a dead code without any
                // account lookup.
                if (expired)
                    return InviteCodes.CreateDead(username);
                string signed = code.Substring(split + 1);
                if (!accounts.TryGetValue(username, out var account))
                {
                    var row = dbContext.Users.AsNoTracking().Where(u => u.Username == username).Select(u => new { u.Username, u.Password, u.Salt }).FirstOrDefault();
                    // An unsalted password is decrypted or taken as plain text; a salted one is
                    // kept in its stored form for verification.
                    account = row == null ? null : (row.Username, string.IsNullOrEmpty(row.Salt) ? CryptoUtils.DecryptOrPlain(row.Password, _cryptoController) : row.Password, row.Salt);
                    accounts[username] = account;
                }
                if (account == null)
                    return InviteCodes.CreateDead(username);
                // An account with an empty password skips verification; otherwise a signature that
                // does not match the password gives a dead code.
                if (!string.IsNullOrEmpty(account.Value.Password) && !CryptoUtils.VerifyPassword(signed, account.Value.Password, account.Value.Salt, cache))
                    return InviteCodes.CreateDead(account.Value.Username);
                // A verified code is rebuilt in the current format from the account's username,
                // password and salt.
                return InviteCodes.Create(account.Value.Username, account.Value.Password, account.Value.Salt);
            }

            // Peer and user invitations are always passed as expired, so each parsable one becomes
            // a dead code for its username.
            int converted = ConvertRows(dbContext, dbContext.PeerInvitations.Where(i => !i.InviteCode.StartsWith("v2|")), row => row.InviteCode, (row, value) => row.InviteCode = value, (_, stored) => resolve(stored, true)) + ConvertRows(dbContext, dbContext.UserInvitations.Where(i => !i.InviteCode.StartsWith("v2|")), row => row.InviteCode, (row, value) => row.InviteCode = value, (_, stored) => resolve(stored, true));

            int linkType = 4;
            converted += ConvertRows(dbContext, dbContext.PublicLinks.Where(l => l.LinkType == linkType && l.DataJson != null && !l.DataJson.Contains("v2|")), row => row.DataJson, (row, value) => row.DataJson = value, (row, stored) =>
            {
                var data = JsonConvert.DeserializeObject<PeerChangePasswordData>(stored);
                // A link is expired when its expiration date is earlier than now; only then is its
                // embedded code turned into a dead code.
                string code = data == null ? null : resolve(data.InviteCode, row.ExpirationDate < DateTimeOffset.UtcNow);
                if (code == null)
                    return null;
                // Only the code is replaced; the rest of the link data is written back unchanged
                // by re-serializing.
                data.InviteCode = code;
                return JsonConvert.SerializeObject(data);
            });
            return converted;
        }
    }
}
