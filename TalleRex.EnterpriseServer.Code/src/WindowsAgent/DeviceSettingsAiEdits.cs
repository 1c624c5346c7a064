/*
 * Applies an optional edit to a DeviceSettings object in place, one field at a time, and returns
 * two lists: "field: value" entries for what actually changed, and refusals with their reasons.
 * The local helpers Set, SetN, SetString and SetMinimum all add to the same two lists. Each helper
 * skips a field the edit leaves null, reads the current value through a getter, and writes through
 * a setter only when the value differs. Drive letters and the auto-diagnosis exclusion have their
 * own checks. The Inherit names are handled last and use Reset. Settings are changed as the method
 * goes, so a refusal on one field does not undo changes already made to others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.WindowsAgent;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

/// <summary>
/// An AI agent's requested changes to a device's settings, turned into <see cref="DeviceSettings"/> edits.
/// What changed comes back with what was refused, so the caller can tell the person who asked.
/// <para>
/// Only the fields the edit carries are applied; a field left out stays as it is, and a field that already
/// holds the requested value is not reported as changed.
/// </para>
/// </summary>
internal static class DeviceSettingsAiEdits
{
    /// <summary>The settings a device can hand back to its Profile; these names are the ones its edit carries.</summary>
    internal static readonly string[] Inheritable =
    [
        nameof(DeviceSettingsEdit.VeeamMaxLastSeenDaysCount), nameof(DeviceSettingsEdit.VeeamMinRestorePointsCount), nameof(DeviceSettingsEdit.VeeamMinCopiesCount), nameof(DeviceSettingsEdit.VeeamMinRpoDaysAllowed),
        nameof(DeviceSettingsEdit.AutoDeepDiveEnabled), nameof(DeviceSettingsEdit.DiagnosticsProcessRing), nameof(DeviceSettingsEdit.InstallO365),
    ];

    /// <summary>Apply the present fields of <paramref name="edit"/> to <paramref name="settings"/>; a field that agrees with what is already set asks for nothing.</summary>
    internal static (List<string> Changed, List<ProfileSettingNotApplied> Refused) Apply(DeviceSettings settings, DeviceSettingsEdit? edit)
    {
        // Both lists come back even when the edit is null, so callers always get two lists, empty
        // in that case, and never null.
        var changed = new List<string>();
        var refused = new List<ProfileSettingNotApplied>();
        if (edit is null)
        {
            return (changed, refused);
        }

        // A refused field is only recorded here; the settings keep their current value for that
        // field.
        void Refuse(string field, string reason) => refused.Add(new ProfileSettingNotApplied { Setting = field, Reason = reason });

        // Used for settings that are not nullable on the device. A null in the edit means the
        // field was not asked for. For example, AdEnabled true on a device already set to true
        // records nothing.
        void Set<T>(string field, T? value, Func<T> get, Action<T> set) where T : struct
        {
            if (value is not null && !EqualityComparer<T>.Default.Equals(get(), value.Value))
            {
                set(value.Value); changed.Add($"{field}: {value.Value}");
            }
        }

        // Used for settings the device may leave null. Nullable.Equals counts a null current value
        // as different, so a device with no value of its own gets the requested one. A null
        // request is skipped here, so clearing a value goes only through Inherit.
        void SetN<T>(string field, T? value, Func<T?> get, Action<T?> set) where T : struct
        {
            if (value is not null && !Nullable.Equals(get(), value))
            {
                set(value); changed.Add($"{field}: {value.Value}");
            }
        }

        void SetString(string field, string? value, Func<string?> get, Action<string?> set, bool allowEmpty)
        {
            if (value is null)
            {
                return;
            }

            // Input that is only whitespace trims to an empty string, which counts as empty.
            var trimmed = value.Trim();
            if (trimmed.Length == 0 && !allowEmpty)
            {
                Refuse(field, "give a value");
                return;
            }

            // Empty text is stored as null, and the comparison treats null and "" as equal. So "
            // " sent for AdDomainSuffixForNewUsers on a device that already has null records no
            // change.
            var clean = trimmed.Length == 0 ? null : trimmed;
            if (!string.Equals(get() ?? string.Empty, clean ?? string.Empty, StringComparison.Ordinal))
            {
                set(clean); changed.Add(field + ": " + (clean ?? "(cleared)"));
            }
        }

        void SetMinimum(string field, int? value, Func<int?> get, Action<int?> set, int min)
        {
            if (value is null)
            {
                return;
            }

            // For example, VeeamMaxLastSeenDaysCount 0 against a minimum of 1 is refused with
            // "must be 1 or more", and the old value stays.
            if (value.Value < min)
            {
                Refuse(field, $"must be {min} or more");
            }
            else
            {
                SetN(field, value, get, set);
            }
        }

        // Active Directory.
        Set(nameof(DeviceSettingsEdit.AdEnabled), edit.AdEnabled, () => settings.AdEnabled, v => settings.AdEnabled = v);
        Set(nameof(DeviceSettingsEdit.AdLdapsEnabled), edit.AdLdapsEnabled, () => settings.AdLdapsEnabled, v => settings.AdLdapsEnabled = v);
        Set(nameof(DeviceSettingsEdit.AdSyncPass), edit.AdSyncPass, () => settings.AdSyncPass, v => settings.AdSyncPass = v);
        SetString(nameof(DeviceSettingsEdit.AdDomainSuffixForNewUsers), edit.AdDomainSuffixForNewUsers,
            () => settings.AdDomainSuffixForNewUsers, v => settings.AdDomainSuffixForNewUsers = v, allowEmpty: true);

        // Veeam.
        Set(nameof(DeviceSettingsEdit.VeeamEnabled), edit.VeeamEnabled, () => settings.VeeamEnabled, v => settings.VeeamEnabled = v);
        // allowEmpty is false here, so a blank database name is refused instead of clearing the
        // field.
        SetString(nameof(DeviceSettingsEdit.VeeamDb), edit.VeeamDb, () => settings.VeeamDb, v => settings.VeeamDb = v, allowEmpty: false);
        Set(nameof(DeviceSettingsEdit.VeeamTrusted), edit.VeeamTrusted, () => settings.VeeamTrusted, v => settings.VeeamTrusted = v);
        Set(nameof(DeviceSettingsEdit.VeeamO365Enabled), edit.VeeamO365Enabled, () => settings.VeeamO365Enabled, v => settings.VeeamO365Enabled = v);
        SetMinimum(nameof(DeviceSettingsEdit.VeeamMaxLastSeenDaysCount), edit.VeeamMaxLastSeenDaysCount, () => settings.VeeamMaxLastSeenDaysCount, v => settings.VeeamMaxLastSeenDaysCount = v, 1);
        SetMinimum(nameof(DeviceSettingsEdit.VeeamMinRestorePointsCount), edit.VeeamMinRestorePointsCount, () => settings.VeeamMinRestorePointsCount, v => settings.VeeamMinRestorePointsCount = v, 0);
        SetMinimum(nameof(DeviceSettingsEdit.VeeamMinCopiesCount), edit.VeeamMinCopiesCount, () => settings.VeeamMinCopiesCount, v => settings.VeeamMinCopiesCount = v, 0);
        SetMinimum(nameof(DeviceSettingsEdit.VeeamMinRpoDaysAllowed), edit.VeeamMinRpoDaysAllowed, () => settings.VeeamMinRpoDaysAllowed, v => settings.VeeamMinRpoDaysAllowed = v, 1);

        // Diagnostics.
        SetN(nameof(DeviceSettingsEdit.AutoDeepDiveEnabled), edit.AutoDeepDiveEnabled, () => settings.AutoDeepDiveEnabled, v => settings.AutoDeepDiveEnabled = v);
        SetN(nameof(DeviceSettingsEdit.DiagnosticsProcessRing), edit.DiagnosticsProcessRing, () => settings.DiagnosticsProcessRing, v => settings.DiagnosticsProcessRing = v);

        // Office, Azure IoT and Intune ownership.
        SetN(nameof(DeviceSettingsEdit.InstallO365), edit.InstallO365, () => settings.InstallO365, v => settings.InstallO365 = v);
        Set(nameof(DeviceSettingsEdit.AzureIotDisabled), edit.AzureIotDisabled, () => settings.AzureIotDisabled, v => settings.AzureIotDisabled = v);
        Set(nameof(DeviceSettingsEdit.IntuneDeviceOwnership), edit.IntuneDeviceOwnership, () => settings.IntuneDeviceOwnership, v => settings.IntuneDeviceOwnership = v);

        if (edit.ExcludedLowSpaceDrives is not null)
        {
            // Spaces, commas and colons are dropped before the check, so "d:, e" becomes D and E.
            var letters = edit.ExcludedLowSpaceDrives.Where(c => !char.IsWhiteSpace(c) && c != ',' && c != ':').Select(char.ToUpperInvariant).ToArray();
            // One character outside A–Z refuses the whole field. For example, "C1" is refused
            // because of '1', and nothing is applied.
            if (letters.Any(c => c is < 'A' or > 'Z'))
            {
                Refuse(nameof(DeviceSettingsEdit.ExcludedLowSpaceDrives), "expects drive letters, e.g. \"DE\"");
            }
            else
            {
                // Both sides are upper-cased, de-duplicated and sorted before they are compared,
                // so "ED e" matches a stored "DE". Input with no letters, such as ", ", gives an
                // empty array, which clears the list and is reported as "(cleared)".
                var normalized = letters.Distinct().OrderBy(c => c).ToArray();
                var current = (settings.ExcludedLowSpaceDrives ?? Array.Empty<char>()).Select(char.ToUpperInvariant).Distinct().OrderBy(c => c).ToArray();
                if (!normalized.SequenceEqual(current))
                {
                    settings.ExcludedLowSpaceDrives = normalized;
                    changed.Add(nameof(DeviceSettingsEdit.ExcludedLowSpaceDrives) + ": " + (normalized.Length == 0 ? "(cleared)" : new string(normalized)));
                }
            }
        }

        if (edit.AutoDiagnosisExcluded is not null || edit.AutoDiagnosisExclusionReason is not null)
        {
            // When the edit gives only a reason, the device's current exclusion flag decides
            // whether a reason is needed.
            var exclusion = edit.AutoDiagnosisExcluded ?? settings.AutoDiagnosisExcluded;
            var reason = edit.AutoDiagnosisExclusionReason?.Trim();
            // The reason that counts is the trimmed new one if given, otherwise the stored one. A
            // blank new reason trims to "", which is not null, so it hides any stored reason and
            // the request is refused. When refused, the flag is not changed either.
            if (exclusion && string.IsNullOrEmpty(reason ?? settings.AutoDiagnosisExclusionReason))
            {
                Refuse(nameof(DeviceSettingsEdit.AutoDiagnosisExcluded), $"excluding a device from automatic diagnosis needs a reason ({nameof(DeviceSettingsEdit.AutoDiagnosisExclusionReason)})");
            }
            else
            {
                Set(nameof(DeviceSettingsEdit.AutoDiagnosisExcluded), edit.AutoDiagnosisExcluded, () => settings.AutoDiagnosisExcluded, v => settings.AutoDiagnosisExcluded = v);
                // The reason is written only while the device is excluded. When an exclusion is
                // being lifted, any reason sent is ignored and the stored reason is left as it is.
                if (exclusion)
                {
                    SetString(nameof(DeviceSettingsEdit.AutoDiagnosisExclusionReason), reason, () => settings.AutoDiagnosisExclusionReason, v => settings.AutoDiagnosisExclusionReason = v, allowEmpty: false);
                }
            }
        }

        // A named setting goes back to the Profile's value by clearing the device's own. One also given a value in the same request is refused and keeps that value.
        foreach (var name in (edit.Inherit ?? Array.Empty<string>()).Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.Trim()).Distinct(StringComparer.OrdinalIgnoreCase))
        {
            // Names are matched to Inheritable without regard to case, and the exact entry from
            // Inheritable is used from here on. An unknown name is refused with the list of names
            // that are allowed.
            if (Inheritable.FirstOrDefault(f => string.Equals(f, name, StringComparison.OrdinalIgnoreCase)) is not { } field)
            {
                Refuse(name, $"only these can be inherited: {string.Join(", ", Inheritable)}");
            }
            else if (typeof(DeviceSettingsEdit).GetProperty(field)?.GetValue(edit) is not null)
            {
                // Reflection reads the edit property with the same name; this works because each
                // Inheritable entry comes from nameof on DeviceSettingsEdit. A value that is not
                // null means the field was already applied above.
                Refuse(field, "given a value and Inherit in the same request; the value was kept");
            }
            else if (field switch
            {
                nameof(DeviceSettingsEdit.VeeamMaxLastSeenDaysCount) => Reset(() => settings.VeeamMaxLastSeenDaysCount, () => settings.VeeamMaxLastSeenDaysCount = null),
                nameof(DeviceSettingsEdit.VeeamMinRestorePointsCount) => Reset(() => settings.VeeamMinRestorePointsCount, () => settings.VeeamMinRestorePointsCount = null),
                nameof(DeviceSettingsEdit.VeeamMinCopiesCount) => Reset(() => settings.VeeamMinCopiesCount, () => settings.VeeamMinCopiesCount = null),
                nameof(DeviceSettingsEdit.VeeamMinRpoDaysAllowed) => Reset(() => settings.VeeamMinRpoDaysAllowed, () => settings.VeeamMinRpoDaysAllowed = null),
                nameof(DeviceSettingsEdit.AutoDeepDiveEnabled) => Reset(() => settings.AutoDeepDiveEnabled, () => settings.AutoDeepDiveEnabled = null),
                nameof(DeviceSettingsEdit.DiagnosticsProcessRing) => Reset(() => settings.DiagnosticsProcessRing, () => settings.DiagnosticsProcessRing = null),
                _ => Reset(() => settings.InstallO365, () => settings.InstallO365 = null),
            })
            {
                // This is recorded only when Reset actually cleared something. The final default
                // arm covers InstallO365, the only Inheritable name not listed before it.
                // Inheriting a setting that is already null records nothing.
                changed.Add(field + ": inherited");
            }
        }

        return (changed, refused);
    }

    /// <summary>Clears a setting the device has its own value for; says whether there was one to clear.</summary>
    private static bool Reset<T>(Func<T?> get, Action reset) where T : struct
    {
        // A null here means the device has no value of its own, so there is nothing to clear and
        // nothing to report.
        if (get() is null)
        {
            return false;
        }

        reset();
        return true;
    }
}
