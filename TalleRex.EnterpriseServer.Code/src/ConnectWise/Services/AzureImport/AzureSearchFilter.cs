using System.Globalization;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services.AzureImport;

/// <summary>
/// Escaping for string literals embedded in Azure AI Search OData filters. OData escapes a string
/// literal's single quote by doubling it; backslash is NOT an escape character there.
/// </summary>
public static class AzureSearchFilter
{
    /// <summary>Doubles single quotes so the value is safe inside an OData string literal.</summary>
    /// <returns><paramref name="value" />'s invariant string form (empty if null) with single quotes doubled.</returns>
    public static string Escape(object value) =>
        (value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture))?.Replace("'", "''") ?? string.Empty;
}
