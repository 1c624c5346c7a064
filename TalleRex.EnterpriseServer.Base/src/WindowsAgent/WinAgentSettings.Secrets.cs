using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    // Secret keeping for TalleRex.EnterpriseServer.Code's WindowsAgentController (.cs copy, .21 save).
    public partial class WinAgentSettings
    {
        /// <summary>The profile a new profile is copied from: its stored secrets are the ones a use-existing mark keeps.</summary>
        public int? CopyFromId { get; set; }

        // Secret keeping, as UserSettings does it: a secret sent empty with its UseExisting mark, or as the mask,
        // keeps the stored value, unless a key the secret is sent to (WinAgentSettingsKey.SecretTargets) changes.
        public bool WantsExistingSecrets() => KeptSecretKeys().Length > 0;

        public string[] KeptSecretKeys() => (Settings ?? new List<WinAgentSettingsValue>())
            .Where(v => v != null && WinAgentSettingsKey.IsSecret(v.Key)
                && (v.UseExisting && string.IsNullOrEmpty(v.Value) || Common.SecretMask.IsMask(v.Value)))
            .Select(v => v.Key).Distinct().ToArray();

        /// <summary>The kept secrets whose targets differ from the stored profile's (or, for what it does not set, its parent's).</summary>
        public string[] KeptSecretsWithChangedTarget(WinAgentSettings stored, WinAgentSettings parent)
        {
            if (stored == null && parent == null) return new string[0];
            return KeptSecretKeys()
                .Where(key => !string.IsNullOrEmpty(StoredValue(stored, parent, key))
                    && WinAgentSettingsKey.SecretTargets(key).Any(target => !SameSecretTarget(RawValue(this, target) ?? StoredValue(stored, parent, target), StoredValue(stored, parent, target))))
                .ToArray();
        }

        public bool KeepsUnreadableSecret(WinAgentSettings stored) =>
            stored != null && KeptSecretKeys().Any(key => stored.UnreadableKeys != null && stored.UnreadableKeys.Contains(key));

        /// <summary>Puts the stored value in place of each kept secret ("" where none is stored); the marks are used up.</summary>
        public void KeepExistingSecrets(WinAgentSettings stored)
        {
            foreach (var key in KeptSecretKeys())
                foreach (var value in Settings.Where(v => v.Key == key))
                    value.Value = RawValue(stored, key) ?? "";
            foreach (var value in Settings)
                value.UseExisting = false;
        }

        private static string RawValue(WinAgentSettings settings, string key) => settings?.Settings?.FirstOrDefault(v => v != null && v.Key == key)?.Value;

        private static string StoredValue(WinAgentSettings stored, WinAgentSettings parent, string key) => RawValue(stored, key) ?? RawValue(parent, key);

        private static bool SameSecretTarget(string left, string right) =>
            string.Equals((left ?? "").Trim().TrimEnd('/'), (right ?? "").Trim().TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
    }
}
