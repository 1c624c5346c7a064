using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    /// <summary>
    /// Signs and checks the short lived token the portal hands to the browser so it can read one
    /// device's live telemetry from IoT Hub.
    /// </summary>
    public class TelemetryHubTokenService : ITelemetryHubTokenService
    {
        /// <summary>Version of the token; only this one is accepted.</summary>
        internal const string Version = "v2";

        /// <summary>What is reported when no signing key can be loaded or created.</summary>
        internal const string SigningKeyUnavailable = "The Enterprise Server could not create the key that signs telemetry tokens, so live telemetry cannot start. See the Enterprise Server audit log for the reason.";

        /// <summary>How long a token is good for.</summary>
        internal static readonly TimeSpan TokenLifetime = TimeSpan.FromMinutes(5);

        /// <summary>
        /// The consumer group the portal reads from. Only one reader may use a group at a time,
        /// so this one is used by the portal and by nothing else (and it is worth checking that no
        /// IoT Hub route points at it). $Default serves the server.
        /// </summary>
        public const string DefaultConsumerGroup = "tallerex-realtime";

        /// <summary>Guards the cached signing key and the values it came from.</summary>
        private static readonly object KeyLock = new object();

        /// <summary>The private key value the cached key was parsed from.</summary>
        private static string _cachedPrivateKey;

        /// <summary>The stored value the cached key came from.</summary>
        private static string _cachedStoredValue;

        /// <summary>The signing key itself, parsed once and then reused for several signatures.</summary>
        private static ECDsa _cachedKey;

        //FIELDS
        private readonly ISystemController _systemController;
        private readonly TalleRex.EnterpriseServer.Code.Tasks.ITaskManager _taskManager;

        public TelemetryHubTokenService(ISystemController systemController, TalleRex.EnterpriseServer.Code.Tasks.ITaskManager taskManager)
        {
            _systemController = systemController;
            _taskManager = taskManager;
        }
        #region ITelemetryHubTokenService Members

        public TelemetryHubTokenResult Issue(string subject, int deviceId)
        {
            try
            {
                if (string.IsNullOrEmpty(subject))
                {
                    _taskManager.WriteWarning($"Telemetry token for device {deviceId} was refused: no subject (portal session) was supplied.");
                    return new TelemetryHubTokenResult { Error = "No portal session was supplied for the telemetry token." };
                }

                // The expiry is whole Unix seconds, now plus five minutes. A token issued at 1000
                // carries 1300.
                long expiresAt = DateTimeOffset.UtcNow.Add(TokenLifetime).ToUnixTimeSeconds();
                string payload = string.Join(".",
                    Version,
                    Base64UrlEncode(Encoding.UTF8.GetBytes(subject)),
                    deviceId.ToString(CultureInfo.InvariantCulture),
                    expiresAt.ToString(CultureInfo.InvariantCulture));

                byte[] signature;
                // Loading and signing run under one lock. Another thread cannot dispose the cached
                // key while it is in use here.
                lock (KeyLock)
                {
                    ECDsa key = LoadOrCreateKey();
                    if (key == null)
                    {
                        _taskManager.WriteWarning($"Telemetry token for device {deviceId} was not issued: {SigningKeyUnavailable}");
                        return new TelemetryHubTokenResult { Error = SigningKeyUnavailable };
                    }

                    // IEEE P1363 gives a fixed-length r||s signature. For P-256 that is 64 bytes,
                    // which is 86 base64url characters.
                    signature = key.SignData(Encoding.UTF8.GetBytes(payload), HashAlgorithmName.SHA256, DSASignatureFormat.IeeeP1363FixedFieldConcatenation);
                }

                return new TelemetryHubTokenResult { Token = payload + "." + Base64UrlEncode(signature) };
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception, $"TelemetryHubTokenService. Error on issuing a telemetry token for device {deviceId}.");
                return new TelemetryHubTokenResult { Error = "The Enterprise Server could not issue the telemetry token. See the Enterprise Server audit log." };
            }
        }

        public TelemetryTokenCheck Verify(string token, int deviceId, out DateTimeOffset expiresAt)
        {
            expiresAt = DateTimeOffset.MinValue;
            try
            {
                string[] parts = (token ?? string.Empty).Split('.');
                // The token is exactly five dot-separated parts: version, base64url subject,
                // device id, expiry in Unix seconds, and signature. Any other count or version is
                // refused before the key is touched.
                if (parts.Length != 5 || parts[0] != Version)
                    return TelemetryTokenCheck.Malformed;

                // NumberStyles.None allows no sign, whitespace or separators. The digits must be
                // exactly what Issue wrote, so a negative device id, which Issue writes with a
                // minus sign, never parses back.
                if (!int.TryParse(parts[2], NumberStyles.None, CultureInfo.InvariantCulture, out int tokenDeviceId)
                    || !long.TryParse(parts[3], NumberStyles.None, CultureInfo.InvariantCulture, out long unixSeconds))
                    return TelemetryTokenCheck.Malformed;

                byte[] signature;
                try { signature = Base64UrlDecode(parts[4]); }
                catch (FormatException) { return TelemetryTokenCheck.Malformed; }

                bool signed;
                lock (KeyLock)
                {
                    ECDsa key = LoadOrCreateKey();
                    if (key == null)
                        return TelemetryTokenCheck.SigningKeyUnavailable;

                    // The signed text is rebuilt from the four parts as received, not re-encoded.
                    // Any change to the subject, device or expiry breaks the signature.
                    signed = key.VerifyData(Encoding.UTF8.GetBytes(string.Join(".", parts[0], parts[1], parts[2], parts[3])), signature, HashAlgorithmName.SHA256, DSASignatureFormat.IeeeP1363FixedFieldConcatenation);
                }

                // The signature is checked before the device and the expiry. A forged token is
                // always reported as BadSignature, never as a mismatch or an expiry.
                if (!signed)
                    return TelemetryTokenCheck.BadSignature;
                if (tokenDeviceId != deviceId)
                    return TelemetryTokenCheck.DeviceMismatch;

                expiresAt = DateTimeOffset.FromUnixTimeSeconds(unixSeconds);
                // The expiry is only trusted after the signature holds. A token still counts as Ok
                // at the exact second it expires.
                return DateTimeOffset.UtcNow > expiresAt ? TelemetryTokenCheck.Expired : TelemetryTokenCheck.Ok;
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception, $"TelemetryHubTokenService. Error on checking a telemetry token for device {deviceId}.");
                // Any unexpected failure, such as an expiry out of range for FromUnixTimeSeconds,
                // is reported as SigningKeyUnavailable, not Malformed.
                return TelemetryTokenCheck.SigningKeyUnavailable;
            }
        }

        public string GetTokenPublicKey()
        {
            return PublicKey();
        }
        #endregion //ITelemetryHubTokenService Members

        private string PublicKey()
        {
            try
            {
                lock (KeyLock)
                {
                    ECDsa key = LoadOrCreateKey();
                    // An empty string stands for "no key". The key is exported as base64
                    // SubjectPublicKeyInfo so others can check tokens.
                    return key == null ? string.Empty : Convert.ToBase64String(key.ExportSubjectPublicKeyInfo());
                }
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception, "TelemetryHubTokenService. Error on reading the telemetry token public key.");
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads the signing key, or creates one and stores it if there is none in the database.
        /// </summary>
        private ECDsa LoadOrCreateKey()
        {
            // Looks at the stored value first, without unprotecting anything secret, so
            // the common path does not touch the encryption key at all.
            string storedValue = _systemController.GetSystemSettingsInternal("TelemetryTokenSigning", decryptPassword: false)?.GetValueOrDefault("SigningPrivateKey", string.Empty);
            // The cheap read skips decryption. It only reuses the cache while the stored value is
            // non-empty and unchanged since the key was cached.
            if (_cachedKey != null && !string.IsNullOrEmpty(storedValue) && storedValue == _cachedStoredValue)
                return _cachedKey;

            // Now look again, unprotecting the private key.
            SystemSettings settings = _systemController.GetSystemSettingsInternal("TelemetryTokenSigning", decryptPassword: true);
            string privateKey = settings?.GetValueOrDefault("SigningPrivateKey", string.Empty);

            // A key that exists but cannot be decrypted returns null rather than being replaced.
            // Replacing it would void every token already given out.
            if (settings != null && settings.UnreadableKeys.Contains("SigningPrivateKey"))
            {
                // Replacing the key would invalidate every open browser session, so leave it
                // alone and say so once per request.
                _taskManager.WriteWarning("TelemetryHubTokenService. The stored telemetry token signing key cannot be decrypted; it was not replaced. Check the SQL encryption key (Settings > System settings > Security).");
                return null;
            }

            if (!string.IsNullOrEmpty(privateKey))
            {
                // Reuse the key when only another part of the settings was saved.
                if (_cachedKey != null && _cachedPrivateKey == privateKey)
                {
                    // The secret is unchanged, so only the raw stored value is refreshed. The next
                    // call can then take the cheap path.
                    _cachedStoredValue = storedValue;
                    return _cachedKey;
                }

                try
                {
                    ECDsa key = ECDsa.Create();
                    key.ImportPkcs8PrivateKey(Convert.FromBase64String(privateKey), out _);

                    // The old key is disposed only after the new one has imported. A failed import
                    // leaves the cache as it was.
                    _cachedKey?.Dispose();
                    _cachedKey = key;
                    _cachedPrivateKey = privateKey;
                    _cachedStoredValue = storedValue;
                    return key;
                }
                catch (Exception exception)
                {
                    // A stored key that cannot be parsed falls through and is replaced by a new
                    // one below.
                    _taskManager.WriteError(exception, "TelemetryHubTokenService. The stored telemetry token signing key cannot be read; a new one is created.");
                }
            }

            // No key yet: make one, and store it, so everyone is signed by the same key. A key that
            // is generated each time would break every token as soon as the cache is emptied.
            ECDsa newKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var values = new SystemSettings();
            values["SigningPrivateKey"] = Convert.ToBase64String(newKey.ExportPkcs8PrivateKey());
            int result = _systemController.SetSystemSettings("TelemetryTokenSigning", values);
            // A negative result means the save failed. The key is dropped so no token is signed by
            // a key nobody else can load.
            if (result < 0)
            {
                newKey.Dispose();
                _taskManager.WriteWarning($"A telemetry token signing key was created but saving it failed (error code {result}).");
                return null;
            }

            _cachedKey?.Dispose();
            _cachedKey = newKey;
            _cachedPrivateKey = values["SigningPrivateKey"];
            // A null stored value never equals a later read, so the next call rereads. The private
            // key then matches and the cache is reused.
            _cachedStoredValue = null;
            _taskManager.WriteWarning("The telemetry token signing key did not exist; the Enterprise Server created and saved one.");
            return newKey;
        }

        private static string Base64UrlEncode(byte[] bytes)
        {
            // Base64url without padding keeps '.', '+', '/' and '=' out of the token. The '.'
            // separator therefore only ever splits parts.
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static byte[] Base64UrlDecode(string text)
        {
            string base64 = text.Replace('-', '+').Replace('_', '/');
            // The padding is added back to a multiple of four. A 6-character text gets "==", and a
            // length that is already a multiple gets none.
            return Convert.FromBase64String(base64 + new string('=', (4 - base64.Length % 4) % 4));
        }
    }
}
