using System.Text;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

/// <summary>
/// A device configuration template read from an uploaded file: its OMA-URI settings with their values, and what could
/// not be read (WindowsAgentController.LoadIntuneCatalogSettingsFromFile maps the settings onto the settings catalog).
/// </summary>
public class IntuneImportedDeviceTemplate
{
    public IntuneImportedDeviceTemplateSetting[] Settings { get; set; } = Array.Empty<IntuneImportedDeviceTemplateSetting>();
    public string[] ImportErrors { get; set; } = Array.Empty<string>();
}

/// <summary>One OMA-URI setting of an imported template; Value is a string, or a string[] for a list value.</summary>
public class IntuneImportedDeviceTemplateSetting
{
    public string OmaUri { get; set; }
    public object Value { get; set; }
}

public static class IntuneImportedDeviceTemplateHelper
{
    /// <summary>
    /// Reads a template exported as JSON: an object whose "omaSettings" array (a custom configuration profile) holds
    /// { omaUri, value } entries, or such an array itself. Null when the file is not JSON of that shape (the caller
    /// reports it as corrupt); an entry without an OMA-URI is named in ImportErrors.
    /// </summary>
    public static Task<IntuneImportedDeviceTemplate> LoadTemplateFromFile(
        byte[] fileContent, IntuneSettingsPlatformType platform, IDbContextFactory dbContextFactory)
    {
        // platform and dbContextFactory are not needed to read the file: the caller matches the settings against the
        // platform's catalog afterwards.
        if (fileContent == null || fileContent.Length == 0)
            return Task.FromResult<IntuneImportedDeviceTemplate>(null);

        JToken root;
        try
        {
            root = JToken.Parse(Encoding.UTF8.GetString(fileContent).TrimStart('\uFEFF'));
        }
        catch (JsonException)
        {
            return Task.FromResult<IntuneImportedDeviceTemplate>(null);
        }

        var entries = root is JObject obj ? obj.GetValue("omaSettings", StringComparison.OrdinalIgnoreCase) as JArray : root as JArray;
        if (entries == null)
            return Task.FromResult<IntuneImportedDeviceTemplate>(null);

        var settings = new List<IntuneImportedDeviceTemplateSetting>();
        var errors = new List<string>();
        var index = 0;
        foreach (var entry in entries)
        {
            index++;
            var omaUri = (entry as JObject)?.GetValue("omaUri", StringComparison.OrdinalIgnoreCase)?.ToString();
            if (string.IsNullOrWhiteSpace(omaUri))
            {
                errors.Add($"Setting {index} has no OMA-URI");
                continue;
            }

            var value = ((JObject)entry).GetValue("value", StringComparison.OrdinalIgnoreCase);
            settings.Add(new IntuneImportedDeviceTemplateSetting
            {
                OmaUri = omaUri,
                Value = value is JArray list ? list.Select(v => v.ToString()).ToArray()
                    : value == null || value.Type == JTokenType.Null ? null : value.ToString()
            });
        }

        return Task.FromResult(new IntuneImportedDeviceTemplate
        {
            Settings = settings.ToArray(),
            ImportErrors = errors.ToArray()
        });
    }
}
