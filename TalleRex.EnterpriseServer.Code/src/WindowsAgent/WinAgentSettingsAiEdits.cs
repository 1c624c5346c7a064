using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    /// <summary>
    /// What the AI in the portal may change in the Windows agent settings: which keys, and what
    /// goes in.
    /// <para>
    /// Two facts about the store shape this. A stored value is a string, so a number or a boolean
    /// has to be written exactly as the agent reads it, and a value that is really JSON (the
    /// <c>TrustedSites</c> list, <c>WindowsUpdateSettings</c>, …) has to be an object of the same
    /// shape as the setting's class, not anything else. And a key that does not say it can be
    /// inherited cannot be overridden by an organization, so saving it on an organization's
    /// profile would change nothing and say it did.
    /// </para>
    /// </summary>
    internal static class WinAgentSettingsAiEdits
    {
        /// <summary>Why a key may not be set from here, for the tool catalogue to say.</summary>
        internal const string SecretReason = "it is a stored secret; type it in the portal";
        internal const string SecretTargetReason = "a stored secret is sent to this address or account; change it in the portal, where the secret is typed again";
        internal const string AddressReason = "devices download from or report to this address; change it in the portal";
        internal const string SystemReason = "the Enterprise Server maintains it";
        internal const string PortalWorkReason = "changing it creates, deletes or re-syncs Entra objects, which the portal does on save; change it in the portal";

        /// <summary>
        /// The keys that hold something the portal cannot make up: IDs of cloud objects and values
        /// the Enterprise Server sets itself. If the AI invents these, the agent goes and manages the
        /// wrong object in the tenant, so they are not given to it at all.
        /// </summary>
        private static readonly HashSet<string> SystemKeys = new HashSet<string>(StringComparer.Ordinal)
        {
            WinAgentSettingsKey.AzureIoTHub.Name,
            WinAgentSettingsKey.AgentPackage.Name,
            WinAgentSettingsKey.GeolocationApiKey.Name,
            WinAgentSettingsKey.LogAnalyticsWorkspaceId.Name,
            WinAgentSettingsKey.AzureDevicesGroupId.Name,
            WinAgentSettingsKey.AzureWindowsAutopilotProfileObjectId.Name,
            WinAgentSettingsKey.AzureEspProfileObjectId.Name,
            WinAgentSettingsKey.AzureWindowsUpdateRingObjectId.Name,
            WinAgentSettingsKey.AutopatchDevicesGroupId.Name,
            WinAgentSettingsKey.WufbDevicesGroupId.Name,
        };

        /// <summary>
        /// Keys whose change in the portal runs portal code on save (creates or deletes Entra
        /// groups, or WSUS deployments, and re-syncs the assigned devices), not just a file in the
        /// store. Changing the value here turns the flag on or off but runs none of that, so it is
        /// refused, like the ID keys of the same objects.
        ///
        /// <para>
        /// <c>WsusOsForFeatureUpdateGroup</c> is not in this list: nothing in the portal reacts to
        /// it. It is a plain map, and the endpoint reads it at the next daily run.
        /// </para>
        /// </summary>
        private static readonly HashSet<string> PortalWorkKeys = new HashSet<string>(StringComparer.Ordinal)
        {
            WinAgentSettingsKey.AzureDevicesGroupEnabled.Name,
            WinAgentSettingsKey.CloudUpdateMode.Name,
            WinAgentSettingsKey.WindowsAutopilotProfileId.Name,
            WinAgentSettingsKey.EspProfileId.Name,
        };

        /// <summary>
        /// The Json-backed keys and the object type the stored value must be, so a value can be
        /// checked to be one the agent can read back. Keys that are Json but not on this list are
        /// only checked to be JSON of the same kind as their default value.
        /// </summary>
        private static readonly Dictionary<string, Type> JsonTypes = new Dictionary<string, Type>(StringComparer.Ordinal)
        {
            [WinAgentSettingsKey.TrustedSites.Name] = typeof(List<TrustedSite>),
            [WinAgentSettingsKey.WindowsUpdateSettings.Name] = typeof(WindowsUpdateSettings),
            [WinAgentSettingsKey.InternetZoneSettings.Name] = typeof(InternetZoneSettings),
            [WinAgentSettingsKey.CleanupSettings.Name] = typeof(CleanupSettings),
            [WinAgentSettingsKey.WingetSettings.Name] = typeof(WingetSettings),
            [WinAgentSettingsKey.FirewallSettings.Name] = typeof(FirewallSettings),
            [WinAgentSettingsKey.CloudUpdateSettings.Name] = typeof(CloudUpdateSettings),
            [WinAgentSettingsKey.WindowsPatchManagement.Name] = typeof(WindowsPatchManagement),
            [WinAgentSettingsKey.DexEventSettings.Name] = typeof(DeviceDexEventSettings),
            [WinAgentSettingsKey.DiagnosticsSettings.Name] = typeof(DiagnosticsSettings),
            [WinAgentSettingsKey.IntuneSettings.Name] = typeof(DeviceIntuneSettings),
            [WinAgentSettingsKey.IntuneCompliance.Name] = typeof(IntuneComplianceDeviceTemplate),
            [WinAgentSettingsKey.WsusOsForFeatureUpdateGroup.Name] = typeof(WsusOsGroup[]),
        };

        /// <summary>
        /// Any key name containing Url, URL, Uri or URI is refused. The match is case-sensitive, so
        /// "url" alone does not match.
        /// </summary>
        private static readonly Regex AddressKey = new Regex("Url|URL|Uri|URI", RegexOptions.Compiled);

        /// <summary>Why this key may not be set through AI, or null when it may.</summary>
        internal static string WhyNotEditable(string key)
        {
            // The order sets which reason is reported. A secret is named as a secret even if it is
            // also a system or address key.
            if (WinAgentSettingsKey.IsSecret(key))
                return SecretReason;
            // A key that some secret's setting is sent to is refused, so the secret's target
            // cannot be moved without typing the secret again.
            if (WinAgentSettingsKey.Keys.Any(k => WinAgentSettingsKey.SecretTargets(k.Name).Contains(key)))
                return SecretTargetReason;
            if (SystemKeys.Contains(key))
                return SystemReason;
            if (PortalWorkKeys.Contains(key))
                return PortalWorkReason;
            if (AddressKey.IsMatch(key))
                return AddressReason;
            return null;
        }

        /// <summary>What the tool catalogue tells the AI about the keys.</summary>
        internal static WinAgentSettingsKeyInfo[] Describe()
        {
            return WinAgentSettingsKey.Keys.OrderBy(k => k.Name, StringComparer.OrdinalIgnoreCase).Select(k =>
            {
                string why = WhyNotEditable(k.Name);
                return new WinAgentSettingsKeyInfo
                {
                    Name = k.Name,
                    Type = k.Type.ToString(),
                    IsInheritable = k.IsInheritable,
                    DefaultValue = WinAgentSettingsKey.IsSecret(k.Name) ? null : k.DefaultValue,
                    EditableByAi = why == null,
                    NotEditableReason = why,
                };
            }).ToArray();
        }

        /// <summary>
        /// The exact string the store holds for <paramref name="key"/>, or what to reject with.
        /// </summary>
        internal static string Normalize(WinAgentSettingsKey key, string value, out string error)
        {
            error = null;
            string text = value?.Trim();
            // An empty or blank value is refused. Going back to the inherited value is only done
            // through Inherit.
            if (string.IsNullOrEmpty(text))
            {
                error = "give a value, or set Inherit to go back to the inherited one";
                return null;
            }

            // Int and Text types land in this branch too, so it accepts only True or False for
            // them. The stored text is always "True" or "False", whatever case was typed.
            if (key.Type == WinAgentSettingsKeyType.Bool || key.Type == WinAgentSettingsKeyType.Int || key.Type == WinAgentSettingsKeyType.Text || bool.TryParse(key.DefaultValue, out _))
            {
                // Some booleans are stored as a text type, so the default value is checked too;
                // a check on the type alone would let "yes" through.
                if (bool.TryParse(text, out bool boolValue))
                    return boolValue ? bool.TrueString : bool.FalseString;
                error = "expects True or False";
                return null;
            }

            if (JsonTypes.TryGetValue(key.Name, out Type type))
            {
                try
                {
                    // With MissingMemberHandling.Error, an unknown property is rejected instead of
                    // being silently dropped on save.
                    object parsed = JsonConvert.DeserializeObject(text, type, new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Error });
                    // JSON "null" deserializes to null, so it is refused and not stored.
                    if (parsed == null)
                    {
                        error = "expects a JSON " + (typeof(IEnumerable).IsAssignableFrom(type) ? "array" : "object");
                        return null;
                    }

                    // The SLA interval is normalized before saving, so what is stored is already
                    // the value the agent uses.
                    if (parsed is WindowsPatchManagement windowsPatch)
                        windowsPatch.SlaNotificationIntervalHours = WindowsPatchManagement.NormalizeSlaNotificationIntervalHours(windowsPatch.SlaNotificationIntervalHours);

                    // The value is stored re-serialized, not as typed. Whitespace is dropped and
                    // members take the class's shape.
                    return JsonConvert.SerializeObject(parsed);
                }
                catch (JsonException exception)
                {
                    error = "is not valid JSON for this setting: " + exception.Message;
                    return null;
                }
            }

            // A key whose default parses as an integer only takes integers. They are written
            // invariant, so " 007" is stored as "7".
            if (int.TryParse(key.DefaultValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out _))
            {
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
                    return number.ToString(CultureInfo.InvariantCulture);
                error = "expects a whole number";
                return null;
            }

            if (LooksLikeJson(key.DefaultValue, out string shape))
            {
                // A Json-backed key that is not in JsonTypes is checked here: the value still has
                // to be valid JSON of the same kind as the default, because the agent reads it whole.
                if (!LooksLikeJson(text, out string valueShape) || valueShape != shape)
                {
                    error = "expects a JSON " + shape;
                    return null;
                }
            }

            // Any other value is stored trimmed, with no further check.
            return text;
        }

        private static bool LooksLikeJson(string text, out string kind)
        {
            kind = string.Empty;
            string trimmed = text?.Trim();
            // Only text that starts with '{' or '[' counts. A bare JSON number or string is not
            // treated as JSON here.
            if (string.IsNullOrEmpty(trimmed) || (trimmed[0] != '{' && trimmed[0] != '['))
                return false;
            try
            {
                var parsed = JToken.Parse(trimmed);
                kind = parsed.Type == JTokenType.Array ? "array" : "object";
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        /// <summary>
        /// Applies <paramref name="changes"/> to <paramref name="stored"/> (an org's own record,
        /// or the shared profile when <c>ItemId</c> is null).
        /// </summary>
        internal static List<ProfileSettingNotApplied> Apply(WinAgentSettings stored, IEnumerable<WinAgentSettingsValueChange> changes)
        {
            return Apply(stored, changes, out _);
        }

        /// <summary>
        /// As the other one, and also which keys were changed, so the caller can act on them.
        /// </summary>
        internal static List<ProfileSettingNotApplied> Apply(WinAgentSettings stored, IEnumerable<WinAgentSettingsValueChange> changes, out Dictionary<string, WinAgentSettingsValueChange> applied)
        {
            var notApplied = new List<ProfileSettingNotApplied>();
            applied = new Dictionary<string, WinAgentSettingsValueChange>(StringComparer.Ordinal);
            var seen = new HashSet<string>(StringComparer.Ordinal);

            foreach (var change in changes)
            {
                string name = change?.Key?.Trim();
                if (string.IsNullOrEmpty(name))
                {
                    notApplied.Add(new ProfileSettingNotApplied { Setting = "(no key)", Reason = "every change needs a Key" });
                    continue;
                }

                if (!WinAgentSettingsKey.KeysDic.TryGetValue(name, out WinAgentSettingsKey key))
                {
                    // Accept a key that differs from the catalogue's spelling only in case.
                    WinAgentSettingsKey match = WinAgentSettingsKey.Keys.FirstOrDefault(k => string.Equals(k.Name, name, StringComparison.OrdinalIgnoreCase));
                    // Keys holds structs, so "no match" is the default value with a null Name, not
                    // null.
                    if (match.Name == null)
                    {
                        notApplied.Add(new ProfileSettingNotApplied { Setting = name, Reason = "no such key; GetDeviceSettingsProfileKeys lists them" });
                        continue;
                    }

                    key = match;
                    // The catalogue's spelling is used from here on. Duplicates are then caught
                    // even when they differ only in case.
                    name = match.Name;
                }

                // A key named twice in one request is refused on its second mention. The first one
                // still applies.
                if (!seen.Add(name))
                {
                    notApplied.Add(new ProfileSettingNotApplied { Setting = name, Reason = "named twice in one request" });
                    continue;
                }

                string why = WhyNotEditable(name);
                if (why != null)
                {
                    notApplied.Add(new ProfileSettingNotApplied { Setting = name, Reason = why });
                    continue;
                }

                // A key that does not allow an org to change it is never saved on one: it would be
                // saved on a record that is never read. That is refused here and said so, instead
                // of reporting a change that did nothing.
                if (stored.ItemId.HasValue && !key.IsInheritable)
                {
                    notApplied.Add(new ProfileSettingNotApplied { Setting = name, Reason = "an organization's profile cannot override it; it is set on the shared profile" });
                    continue;
                }

                // Inherit removes the stored value and skips validation entirely, so Value is
                // ignored.
                if (change.Inherit)
                {
                    stored.Reset(name);
                    applied[name] = change;
                    continue;
                }

                // A refused value leaves the stored setting untouched.
                string normalized = Normalize(key, change.Value, out string why_value);
                if (normalized == null)
                {
                    notApplied.Add(new ProfileSettingNotApplied { Setting = name, Reason = why_value ?? "not a valid value" });
                    continue;
                }

                // An existing row is updated in place so its other fields are kept. A new row is
                // only added when none exists.
                var value = stored.Settings.FirstOrDefault(o => o.Key == name);
                if (value == null)
                {
                    value = new WinAgentSettingsValue { Key = name };
                    stored.Settings.Add(value);
                }

                value.Value = normalized;
                applied[name] = change;

                // Only on the shared profile, and only for a key an organization can inherit:
                // there it is the default an org's copy of the row takes.
                if (change.AllowUserControl.HasValue && !stored.ItemId.HasValue && key.IsInheritable)
                    value.AllowUserControl = change.AllowUserControl;
            }

            return notApplied;
        }
    }
}
