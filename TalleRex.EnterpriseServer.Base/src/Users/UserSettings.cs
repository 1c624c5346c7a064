/*
 * Holds one named group of string settings for a user as name/value pairs, with typed readers and
 * handling for secret values. SettingsArray is the stored form, and Settings lazily builds a
 * NameValueCollection from it; the indexer writes to that collection and rebuilds the array. For
 * secrets, WithSecretsHidden blanks them in an outgoing copy and lists in UseExistingKeys those
 * that had a value. An incoming record marks a kept secret either by an empty value whose name is
 * in UseExistingKeys or by a masked value. The check methods compare those kept keys with the
 * caller's stored record, and they must run before KeepExistingSecrets, which clears
 * UseExistingKeys and swaps the marks for stored values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Specialized;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Base.Users
{
	public partial class UserSettings
	{
		/// <summary>
		/// Setting names for bot policy ticket options, read and written through the indexer like
		/// any other setting.
		/// </summary>
		public const string BOT_POLICY_TICKET_EMAIL_RELEASE_QUARANTINE = "BotPolicyTicketEmailReleaseQuarantine";
		public const string BOT_POLICY_TICKET_EMAIL_RELEASE_QUARANTINE_ALLOW_SENDER = "BotPolicyTicketEmailReleaseQuarantineAllowSender";
		public const string BOT_POLICY_TICKET_EMAIL_DELETE_QUARANTINE = "BotPolicyTicketEmailDeleteQuarantine";
		public const string BOT_POLICY_TICKET_EMAIL_BLOCK_SENDER = "BotPolicyTicketEmailBlockSender";
		public const string BOT_POLICY_TICKET_EMAIL_BLOCK_DOMAIN = "BotPolicyTicketEmailBlockDomain";
		public const string BOT_POLICY_TICKET_EMAIL_ALLOW_SENDER = "BotPolicyTicketEmailAllowSender";
		public const string BOT_POLICY_TICKET_EMAIL_REMOVE_LIST_ENTRY = "BotPolicyTicketEmailRemoveListEntry";
		public const string BOT_POLICY_TICKET_EMAIL_REMEDIATE = "BotPolicyTicketEmailRemediate";
		public const string BOT_POLICY_TICKET_EMAIL_RESTORE_REMEDIATED = "BotPolicyTicketEmailRestoreRemediated";
		public const string BOT_POLICY_TICKET_EMAIL_BLOCK_SPAMEXPERTS = "BotPolicyTicketEmailBlockSpamExperts";
		public const string BOT_POLICY_TICKET_EMAIL_ALLOW_SPAMEXPERTS = "BotPolicyTicketEmailAllowSpamExperts";
		public const string BOT_POLICY_TICKET_EMAIL_REMOVE_SPAMEXPERTS_ENTRY = "BotPolicyTicketEmailRemoveSpamExpertsEntry";
		public const string BOT_POLICY_TICKET_EMAIL_SUBMIT_TO_MICROSOFT = "BotPolicyTicketEmailSubmitToMicrosoft";

		public const string BOT_POLICY_TICKET_SECURITY_DISABLE_COMPROMISED_USER = "BotPolicyTicketSecurityDisableCompromisedUser";
		public const string BOT_POLICY_TICKET_SECURITY_REVOKE_MFA_SESSIONS = "BotPolicyTicketSecurityRevokeMfaSessions";
		public const string BOT_POLICY_TICKET_SECURITY_RESET_PASSWORD = "BotPolicyTicketSecurityResetPassword";


		/// <summary>
		/// Marked to be skipped by XML serialization but not JSON. A name here counts as
		/// keep-stored-value only while that setting's value is empty.
		/// </summary>
		[XmlIgnore]
		public string[] UseExistingKeys;

		/// <summary>
		/// Each entry is a name/value pair, and the reader expects at least two elements. The
		/// indexer setter replaces this whole array.
		/// </summary>
		public string[][] SettingsArray;

		/// <summary>
		/// Lazily built cache of SettingsArray; setting it to null makes the next read rebuild it
		/// from the array.
		/// </summary>
		private NameValueCollection settingsHash;

        public string SettingsName;

		public int UserId;

		/// <summary>
		/// For example "Cleanup" gives "BotPolicyTicketRunbook_Cleanup".
		/// </summary>
		public static string BotPolicyTicketRunbook(string runbookName) {
			return "BotPolicyTicketRunbook_" + runbookName;
		}

		/// <summary>
		/// Null or empty keys are never secret.
		/// </summary>
		public static bool IsSecretKey(string key) {
			return !string.IsNullOrEmpty(key) && SecretKeys.Contains(key);
		}

		/// <summary>
		/// Copy of the settings with every secret value replaced by "";
		/// secrets that carried a real stored value are listed in
		/// UseExistingKeys so a later save keeps them.
		/// </summary>
		public UserSettings WithSecretsHidden() {
			// Only secret pairs get new arrays with an empty value. Other pairs are the same array
			// instances as the original's, so changing one through the copy changes the source
			// too.
			var dto = new UserSettings {
				UserId = UserId,
				SettingsName = SettingsName,
				SettingsArray = (SettingsArray == null) ? null
					: SettingsArray.Select(pair =>
						pair != null && pair.Length >= 2 && IsSecretKey(pair[0])
							? new[] { pair[0], "" }
							: pair).ToArray()
			};
			// A secret that was empty or already masked is left out. A secret with a real value,
			// for example a secret "Token" of "abc", ends up as ("Token", "") in the array and
			// "Token" in this list.
			dto.UseExistingKeys = (SettingsArray ?? new string[0][])
				.Where(pair => pair != null && pair.Length >= 2 && IsSecretKey(pair[0])
					&& !string.IsNullOrEmpty(pair[1])
					&& !SecretMask.IsMask(pair[1]))
				.Select(pair => pair[0])
				.ToArray();
			return dto;
		}

		/// <summary>
		/// True when this submitted record carries a secret-keep intent:
		/// one empty use-existing mark or one masked stored value.
		/// </summary>
		public bool WantsExistingSecrets() {
			var kept = UseExistingKeys;
			// A listed key whose value the client filled in is a replacement, not a keep, so it
			// does not count here.
			if (kept != null && kept.Any(key => IsSecretKey(key) && string.IsNullOrEmpty(this[key]))) return true;
			return (SettingsArray ?? new string[0][])
				.Any(p => p != null && p.Length >= 2 && IsSecretKey(p[0]) && SecretMask.IsMask(p[1]));
		}

		/// <summary>
		/// Secret keys this submitted record keeps as use-existing: the explicit
		/// empty marks and masked stored values.
		/// </summary>
		public string[] KeptSecretKeys() => KeptKeys().ToArray();

		/// <summary>
		/// For each kept key that has a stored value, SecretTargets is looked up under
		/// "SettingsName.key". If any named target setting differs between this record and the
		/// stored one, the key is reported. A null stored record gives an empty result.
		/// </summary>
		public string[] KeptSecretsWithChangedTarget(UserSettings ownStored) {
			if (ownStored == null) return new string[0];
			return KeptKeys()
				.Where(key => !string.IsNullOrEmpty(ownStored[key])
					&& SecretTargets.TryGetValue(SettingsName + "." + key, out string[] targets)
					&& targets.Any(target => !SameTarget(this[target], ownStored[target])))
				.ToArray();
		}

		/// <summary>
		/// Nulls become "", surrounding spaces and trailing slashes are dropped, and case is
		/// ignored, so "Host/" and " host" match.
		/// </summary>
		static bool SameTarget(string left, string right) =>
			string.Equals((left ?? "").Trim().TrimEnd('/'), (right ?? "").Trim().TrimEnd('/'),
				StringComparison.OrdinalIgnoreCase);

		/// <summary>
		/// The set ignores case, so the same key marked both ways appears only once.
		/// </summary>
		HashSet<string> KeptKeys() {
			var kept = new HashSet<string>((UseExistingKeys ?? new string[0]).Where(key => IsSecretKey(key) && string.IsNullOrEmpty(this[key])), StringComparer.OrdinalIgnoreCase);
			foreach (var pair in SettingsArray ?? new string[0][])
				if (pair != null && pair.Length >= 2 && IsSecretKey(pair[0]) && SecretMask.IsMask(pair[1])) kept.Add(pair[0]);
			return kept;
		}

		public bool KeepsUnreadableSecret(UserSettings ownStored) {
			// True when the record keeps a secret whose stored value could not be decrypted, so
			// keeping it would only keep "".
			return ownStored != null
				&& KeptKeys().Any(key => ownStored.UnreadableKeys.Contains(key));
		}

		public void KeepExistingSecrets(UserSettings ownStored) {
			// Kept keys are read before UseExistingKeys is cleared, because KeptKeys depends on
			// it.
			var masked = KeptKeys();
			UseExistingKeys = null;
			// A missing stored record or a missing stored key turns the secret into "", not null.
			foreach (var key in masked) this[key] = ownStored?[key] ?? "";
			// Drops the cache so the next read is rebuilt from the SettingsArray that the indexer
			// setter just wrote.
			settingsHash = null;
		}

        [JsonIgnore] [XmlIgnore]
		private NameValueCollection Settings {
			get {
                if (settingsHash == null) {
                    settingsHash = new NameValueCollection();
                    if (SettingsArray != null) { 
                        foreach (string[] sa in SettingsArray) {
                        // Add appends rather than replaces. A duplicate name such as ("a","1") and
                        // ("a","2") reads back as "1,2".
                        settingsHash.Add(sa[0], sa[1]);	
                        }
                    }
                }
				return settingsHash;
			}
		}

        [JsonIgnore] [XmlIgnore]
        public string this[string settingName] {
            get {
				// An unknown name gives null.
				return Settings[settingName];
			}
            set {
                // hash -> array
                Settings[settingName] = value;
                // The array is rebuilt from the collection, so any duplicate names merge into one
                // pair holding the comma-joined value.
                SettingsArray = new string[Settings.Count][];
                for (int i = 0; i < Settings.Count; i++) { 
                    SettingsArray[i] = new string[] {Settings.Keys[i], Settings[Settings.Keys[i]]};
                }
            }
        }

        public StringDictionary ToStringDictionary()
		{
			StringDictionary result = new StringDictionary();
			foreach (string key in Settings.AllKeys) {
				result.Add(key, Settings[key]);
			}

			return result;
		}

		/// <summary>
		/// Gets an indicator value that determines if the specified setting is
		/// encrypted in the database.
		/// </summary>
		public bool IsEncrypted(string key) {
			// Exact, case-sensitive match on "SettingsName.key".
			return Array.Exists(EncryptedProperties, entry => entry == this.SettingsName + "." + key);
		}

		/// <summary>
		/// Secret keys outside the encrypted property list, by name only;
		/// adding a key to EncryptedProperties removes it from this list.
		/// </summary>
		public static IReadOnlyList<string> SecretKeysNotEncrypted() {
			// Unlike IsEncrypted, this matches an entry with any prefix that ends in ".key",
			// ignoring case, and sorts the result by name.
			return SecretKeys.Where(key => !EncryptedProperties.Any(entry =>
				entry.EndsWith("." + key, StringComparison.OrdinalIgnoreCase))).OrderBy(key => key, StringComparer.OrdinalIgnoreCase).ToList();
		}

		public static IReadOnlyList<string> EncryptedPropertyList() => EncryptedProperties;

		public int GetInt(string settingName) {
			// A missing or non-numeric value throws, and parsing uses the current culture.
			return int.Parse(this.Settings[settingName]);
		}

		public int GetInt(string settingName, int defaultValue) {
			// Only null or empty gives the default; "abc" still throws.
			return (string.IsNullOrEmpty(this.Settings[settingName])) ? defaultValue : int.Parse(this.Settings[settingName]);
		}

		public long GetLong(string settingName) {
			return long.Parse(this.Settings[settingName]);
		}

		public bool GetBool(string settingName) {
            return GetBoolOrDefault(settingName, false);
		}

        public bool GetBoolOrDefault(string settingName, bool defaultValue)
        { 
            // Boolean.Parse accepts "true" or "False" in any case, but "1" throws.
            if (String.IsNullOrEmpty(this.Settings[settingName]))
                return defaultValue;
            else
                return Boolean.Parse(this.Settings[settingName]);
        }

		public decimal GetDecimal(string settingName) {
			// The comma is turned into a dot before an invariant parse, so both "1,5" and "1.5"
			// give 1.5.
			return decimal.Parse(this.Settings[settingName].Replace(',', '.'), CultureInfo.InvariantCulture);
		}

		public decimal GetDecimalOrDefault(string settingName, decimal defaultValue){
			return (string.IsNullOrEmpty(this.Settings[settingName])) ? defaultValue : decimal.Parse(this.Settings[settingName].Replace(',', '.'), CultureInfo.InvariantCulture);
		}

        public double GetDoubleOrDefault(string settingName, double defaultValue)
        {
            return (string.IsNullOrEmpty(this.Settings[settingName])) ? defaultValue : double.Parse(this.Settings[settingName].Replace(',', '.'), CultureInfo.InvariantCulture);
        }

		public string[] GetStringArray(string settingName, char separator) {
			// A missing setting gives one empty string, not an empty array.
			return (this.Settings[settingName] ?? "").Split(separator);
		}

		public int[] GetIntArray(string settingName) {
			return GetIntArray(settingName, ',');
		}

		public int[] GetIntArray(string settingName, char separator) {
			// Empty entries are skipped, so "1,,2" gives {1, 2}. A missing setting gives an empty
			// array, and a non-numeric entry throws.
			return (this.Settings[settingName] ?? "").Split(new char[] {separator}, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
		}

		public int GetIntArrayElementOrZero(string settingName, char separator, int index) {
			// Empty entries keep their place and, like unparsable ones, read as 0. "3,,x" at index 1
			// gives 0, and an index past the end also gives 0.
			var vals = (this.Settings[settingName] ?? "").Split(new char[] {separator}, StringSplitOptions.None).Select(v => { int i; int.TryParse(v, out i); return i; }).ToArray();
			// Guards against an index past the end.
			if (vals.Length < index + 1)
				return 0;
			else
				return vals[index];
		}

		public bool GetBoolArrayElementOrFalse(string settingName, char separator, int index) {
			// Empty entries are removed, so positions shift, unlike GetIntArrayElementOrZero. For
			// ",true", index 0 reads "true".
			var vals = (this.Settings[settingName]??"").Split([separator], StringSplitOptions.RemoveEmptyEntries);
			if (vals.Length <= index)
				return false;
            
			// A non-boolean entry throws.
			return bool.Parse(vals[index]);
		}

		/// <summary>
		/// Setting names whose stored value could not be decrypted this read
		/// and were therefore returned as "" — indistinguishable, in the value,
		/// from "never set".
		/// </summary>
		[JsonIgnore] [XmlIgnore]
		public HashSet<string> UnreadableKeys { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		// The package setting the old layer's DomainRegistrarController reads by this name (';'-separated name servers).
		public const string NAME_SERVERS = "NameServers";
	}
}
