/*
 * Extension methods that turn the JSON Config strings of Intune app records into typed config
 * objects and write version changes back. Deserialization failures throw InvalidOperationException
 * with the raw string. Only ToWinAppConfig, and ToAutopilotAppConfig through it, expand the
 * "{Version}" placeholder in InstallerUrl. ToHuntressAppConfig and UpdateWinAppConfigVersion work
 * on the raw JSON, so the placeholder stays in the stored config.
 */
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune;
using TalleRex.Providers.Base.Intune.Configs;
using Newtonsoft.Json;
using System;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Helpers;

public static class IntuneExtensions
{
    public static IntuneWinAppConfig ToWinAppConfig(this string configStr)
    {
        var result = JsonConvert.DeserializeObject<IntuneWinAppConfig>(configStr)
            ?? throw new InvalidOperationException($"Can't deserialize configStr: {configStr}.");
        // Case-insensitive substitution, so a url containing "setup-{version}.exe" with Version
        // "2.1" becomes "setup-2.1.exe".
        result.InstallerUrl = result.InstallerUrl.Replace("{Version}", result.Version, StringComparison.CurrentCultureIgnoreCase);
        return result;
    }

    public static IntuneMicrosoft365AppConfig ToMicrosoft365AppConfig(this string configStr)
    {
        return JsonConvert.DeserializeObject<IntuneMicrosoft365AppConfig>(configStr)
            ?? throw new InvalidOperationException($"Can't deserialize configStr to Microsoft365: {configStr}.");
    }

    public static IntuneWinAppConfig ToAutopilotAppConfig(this string configStr, OrgContext orgContext)
    {
        var result = configStr.ToWinAppConfig();
        // Appends to any installer arguments already in the config, after a leading space.
        result.InstallerArgs += $" User={orgContext.UserlessDomain} Key={orgContext.UserlessKey}";
        return result;
    }

    public static IntuneWinAppConfig ToHuntressAppConfig(this string configStr, OrgContext orgContext)
    {
        // Deserialized directly, so no placeholder expansion happens here.
        var result = JsonConvert.DeserializeObject<IntuneWinAppConfig>(configStr)
            ?? throw new InvalidOperationException($"Can't deserialize configStr: {configStr}.");

        if (string.IsNullOrWhiteSpace(orgContext.HuntressAccountKey) || string.IsNullOrWhiteSpace(orgContext.HuntressOrganizationKey))
        {
            // Missing keys stop the sync through a dedicated exception type rather than
            // InvalidOperationException.
            throw new IntuneAppSyncSkippedException("Huntress Account Key and Organization Key must be set in the organization's General Settings before the Huntress Intune app can be deployed.");
        }

        // Replaces any stored installer arguments entirely.
        result.InstallerArgs = $"-acctkey \"{orgContext.HuntressAccountKey}\" -orgkey \"{orgContext.HuntressOrganizationKey}\"";
        return result;
    }

    public static void UpdateWinAppConfigVersion(this IntuneAppsEntity intuneAppEntity, Version version, string? url = null)
    {
        var configStr = intuneAppEntity.Config;
        // Raw deserialization keeps a "{Version}" template in InstallerUrl. When url is null, that
        // template later expands to the new version.
        var config = JsonConvert.DeserializeObject<IntuneWinAppConfig>(configStr)
            ?? throw new InvalidOperationException($"Can't deserialize intuneAppEntity.Config: {configStr}.");
        config.Version = version.ToString();
        if (url != null)
        {
            config.InstallerUrl = url;
        }
        // Only the entity's Config property changes. Persisting the entity is left to the caller.
        intuneAppEntity.Config = JsonConvert.SerializeObject(config);
    }
}
