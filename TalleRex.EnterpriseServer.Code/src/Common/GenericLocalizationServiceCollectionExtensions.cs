using System;
using Microsoft.Extensions.Localization;

namespace TalleRex.EnterpriseServer.Code.Common;

/// <summary>
/// The options RegisterEsServices hands to AddGenericLocalization: the folder the resource files are read from, and
/// whether one shared resource set stands in for the per-type ones.
/// </summary>
public class GenericLocalizationOptions : LocalizationOptions
{
    public bool UseGenericResources { get; set; }
}

/// <summary>
/// Registers the string localizers the services take (IStringLocalizer&lt;T&gt;, e.g. the audit log's
/// IStringLocalizer&lt;AuditLogSeverity&gt;): each type reads its own resources under ResourcesPath, and a name
/// with no resource is given back as its own text.
/// </summary>
public static class GenericLocalizationServiceCollectionExtensions
{
    public static IServiceCollection AddGenericLocalization(this IServiceCollection services, Action<GenericLocalizationOptions> setupAction)
    {
        var options = new GenericLocalizationOptions();
        setupAction(options);
        // No shared resource set ships with the enterprise server: only the per-type resources can be read.
        if (options.UseGenericResources)
        {
            throw new NotSupportedException("Generic resources are not available: each type reads its own resources.");
        }
        return services.AddLocalization(o => o.ResourcesPath = options.ResourcesPath);
    }
}
