using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.Servers
{
    /// <summary>
    /// Classifies service setting names as secret or encrypted at rest, and handles the
    /// ".useexisting" companion keys that stand for stored secrets.
    /// </summary>
    public static class ServiceSettingSecretNames
    {
        /// <summary>
        /// Suffix of the companion key that asks to keep the stored secret rather than change it.
        /// </summary>
        private const string UseExistingSuffix = ".useexisting";

        /// <summary>
        /// True when a value stored under this name is treated as encrypted at rest: the name
        /// contains "password" or is one of SecretNames.
        /// </summary>
        public static bool IsEncryptedAtRest(string name)
        {
            // Companion keys are never encrypted, even though a name like "password.useexisting"
            // contains "password".
            return !string.IsNullOrEmpty(name) && !IsUseExistingKey(name)
                && (name.Contains("password", StringComparison.OrdinalIgnoreCase)
                    || SecretNames.Contains(name));
        }

        /// <summary>
        /// True when the name is encrypted at rest through SecretNames rather than through the
        /// "password" convention.
        /// </summary>
        public static bool IsEncryptedSince18056(string name)
        {
            return IsEncryptedAtRest(name) && !name.Contains("password", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Differs from IsEncryptedAtRest only by NotSecretNames, so "oldpassword" is encrypted at
        /// rest but is not masked.
        /// </summary>
        public static bool IsSecret(string name)
        {
            if (string.IsNullOrEmpty(name) || IsUseExistingKey(name) || NotSecretNames.Contains(name))
            {
                return false;
            }

            return name.Contains("password", StringComparison.OrdinalIgnoreCase) || SecretNames.Contains(name);
        }

        /// <summary>
        /// Names that contain "password" but are not treated as secrets.
        /// </summary>
        private static readonly HashSet<string> NotSecretNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "oldpassword"
        };

        /// <summary>
        /// Names of secrets that have no "password" in their name.
        /// </summary>
        private static readonly HashSet<string> SecretNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "clientsecret",
            "apitoken",
            "apikey",
            "tokenauth",
            "viewertokenauth",
            "loganalyticsclientsecret"
        };

        /// <summary>
        /// The lower-case names of SecretNames.
        /// </summary>
        public static string[] EncryptedSince18056Names { get; } = SecretNames.Select(name => name.ToLowerInvariant()).ToArray();

        /// <summary>
        /// The secret name is lower-cased, so "ApiKey" gives "apikey.useexisting".
        /// </summary>
        public static string UseExistingKey(string name) => name.ToLowerInvariant() + UseExistingSuffix;

        public static bool IsUseExistingKey(string name)
            => name != null && name.EndsWith(UseExistingSuffix, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Settings as offered to unprivileged callers: secret values are blanked and a companion key
        /// ([name] + ".useexisting") tells whether a value is stored. Incoming companion keys are dropped.
        /// </summary>
        public static TalleRex.Providers.Base.Common.KeyValue[] Mask(global::System.Collections.Generic.IEnumerable<TalleRex.Providers.Base.Common.KeyValue> settings)
        {
            var masked = new global::System.Collections.Generic.List<TalleRex.Providers.Base.Common.KeyValue>();
            // A null sequence yields an empty array.
            foreach (var kv in settings ?? global::System.Linq.Enumerable.Empty<TalleRex.Providers.Base.Common.KeyValue>())
            {
                if (IsSecret(kv.Key))
                {
                    masked.Add(new TalleRex.Providers.Base.Common.KeyValue { Key = kv.Key, Value = string.Empty });
                    // The flag is "True" or "False". KeptSecretNames compares it to
                    // bool.TrueString ignoring case.
                    masked.Add(new TalleRex.Providers.Base.Common.KeyValue
                    {
                        Key = UseExistingKey(kv.Key),
                        Value = ((!string.IsNullOrEmpty(kv.Value)) && !TalleRex.EnterpriseServer.Base.Common.SecretMask.IsMask(kv.Value)).ToString()
                    });
                }
                else if (!IsUseExistingKey(kv.Key))
                {
                    // Companion keys supplied by the caller are skipped, so only the flag computed
                    // above reaches callers.
                    masked.Add(new TalleRex.Providers.Base.Common.KeyValue { Key = kv.Key, Value = kv.Value });
                }
            }
            return masked.ToArray();
        }

        /// <summary>
        /// Name fragments of non-secret connection details (endpoint URLs, service hosts, logins).
        /// </summary>
        private static readonly string[] TargetHints = { "url", "uri", "host", "endpoint", "server", "login", "user", "address", "domain", "tenant" };

        /// <summary>
        /// Secrets are excluded, so "serverpassword" is not a target even though it contains
        /// "server".
        /// </summary>
        public static bool IsTargetName(string name)
        {
            return !string.IsNullOrEmpty(name)
                && !IsUseExistingKey(name)
                && !IsSecret(name)
                && TargetHints.Any(h => name.Contains(h, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Name prefixes of the settings that belong together as one credential group.
        /// </summary>
        private static readonly string[] CredentialGroupPrefixes = { "loganalytics" };

        /// <summary>
        /// Names without a listed prefix all share the group "". A kept "apikey" therefore pairs
        /// with a changed "url".
        /// </summary>
        public static string CredentialGroup(string name)
            => CredentialGroupPrefixes.FirstOrDefault(p => name != null && name.StartsWith(p, StringComparison.OrdinalIgnoreCase)) ?? string.Empty;

        /// <summary>
        /// True when a secret is kept while a non-secret connection setting of the same credential
        /// group differs from its stored value, so the kept secret would be paired with another target.
        /// </summary>
        public static bool KeepsSecretOfAnotherTarget(global::System.Collections.Generic.IEnumerable<global::System.Collections.Generic.KeyValuePair<string, string>> settings, global::System.Collections.Generic.IReadOnlyCollection<string> kept, global::System.Func<string, string> stored)
        {
            // With nothing kept, no secret can be paired with another target.
            if (kept == null || kept.Count == 0)
            {
                return false;
            }
            var keptGroups = new global::System.Collections.Generic.HashSet<string>(kept.Select(CredentialGroup), global::System.StringComparer.OrdinalIgnoreCase);
            // Values are compared ignoring case, surrounding whitespace and trailing slashes.
            return settings.Any(s => IsTargetName(s.Key) && keptGroups.Contains(CredentialGroup(s.Key)) && !string.Equals(NormalizeValue(s.Value), NormalizeValue(stored(s.Key)), global::System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Secret names whose submitted value means "keep the current value": a companion key set to
        /// true while the secret's own value is empty, or the SecretMask mask as the value. For
        /// repeated names the last value wins.
        /// </summary>
        public static global::System.Collections.Generic.HashSet<string> KeptSecretNames(global::System.Collections.Generic.IEnumerable<global::System.Collections.Generic.KeyValuePair<string, string>> settings)
        {
            // The list is materialized because it is enumerated twice.
            var list = settings.ToList();
            var useExisting = new global::System.Collections.Generic.Dictionary<string, string>(global::System.StringComparer.OrdinalIgnoreCase);
            // Holds each secret's own submitted value. The last occurrence wins.
            foreach (var (k, v) in list.Where(p => !IsUseExistingKey(p.Key)))
            {
                useExisting[k] = v;
            }
            var kept = new global::System.Collections.Generic.HashSet<string>(global::System.StringComparer.OrdinalIgnoreCase);
            foreach (var (k, v) in list)
            {
                if (IsUseExistingKey(k))
                {
                    var sk = k.Substring(0, k.Length - UseExistingSuffix.Length);
                    // A companion set to true counts only when the secret's own value is empty or
                    // absent. A newly submitted value takes precedence.
                    if (string.Equals(v, bool.TrueString, global::System.StringComparison.OrdinalIgnoreCase)
                        && IsSecret(sk) && string.IsNullOrEmpty(useExisting.TryGetValue(sk, out var m) ? m : null))
                    {
                        kept.Add(sk);
                    }
                }
                else if (IsSecret(k) && TalleRex.EnterpriseServer.Base.Common.SecretMask.IsMask(v))
                {
                    // Submitting the mask itself also means the stored value is kept.
                    kept.Add(k);
                }
            }
            return kept;
        }

        internal static string NormalizeValue(string value) => (value ?? string.Empty).Trim().TrimEnd('/');
    }
}
