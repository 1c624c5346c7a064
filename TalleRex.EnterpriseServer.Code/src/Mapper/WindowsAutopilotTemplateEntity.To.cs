using TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsAutopilotTemplate;
using Riok.Mapperly.Abstractions;

namespace TalleRex.EnterpriseServer.Code.Mapper;

/// <summary>
/// This is a mapper class to map from WindowsAutopilotTemplateEntity to another object.
/// </summary>
public static partial class EsMapper
{
    /// <summary>
    /// Creates a new object of type `WindowsAutopilotTemplateLocaleListItem` and populates it with the data from a `WindowsAutopilotTemplateLocaleListEntity` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    public static partial TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsAutopilotTemplate.WindowsAutopilotTemplateLocaleListItem? ToWindowsAutopilotTemplateLocaleListItem(this TalleRex.EnterpriseServer.Code.Data.Entity.Entities.WindowsAutopilotTemplateLocaleListEntity? source);

    /// <summary>
    /// Creates a new object of type `WindowsAutopilotTemplateLocaleListEntity` and populates it with the data from a `TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsAutopilotTemplate.WindowsAutopilotTemplateLocaleListItem` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.WindowsAutopilotTemplateLocaleListEntity.CheckedFilesystemTimestamp))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.WindowsAutopilotTemplateLocaleListEntity.CheckedDbTimestamp))]
    public static partial TalleRex.EnterpriseServer.Code.Data.Entity.Entities.WindowsAutopilotTemplateLocaleListEntity? ToWindowsAutopilotTemplateLocaleListEntity(this TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsAutopilotTemplate.WindowsAutopilotTemplateLocaleListItem? source);

    /// <summary>
    /// Creates a new object of type `WindowsAutopilotTemplate` and populates it with the data from a `WindowsAutopilotTemplateEntity` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsAutopilotTemplate.WindowsAutopilotTemplate.ReferencedInSettingsProfilesCount))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsAutopilotTemplate.WindowsAutopilotTemplate.LocaleName))]
    public static partial TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsAutopilotTemplate.WindowsAutopilotTemplate? ToWindowsAutopilotTemplate(this TalleRex.EnterpriseServer.Code.Data.Entity.Entities.WindowsAutopilotTemplateEntity? source);

    /// <summary>
    /// Creates a new object of type `WindowsAutopilotTemplateEntity` and populates it with the data from a `TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsAutopilotTemplate.WindowsAutopilotTemplate` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.WindowsAutopilotTemplateEntity.AzurePowerShellScript))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.WindowsAutopilotTemplateEntity.PowerShellExecutionException))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.WindowsAutopilotTemplateEntity.PsLastScriptExportTime))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.WindowsAutopilotTemplateEntity.EnableWhiteGlove))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.WindowsAutopilotTemplateEntity.SyncJobId))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.WindowsAutopilotTemplateEntity.NeedsRebootAfterWindowsAutoPilotConfigApply))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.WindowsAutopilotTemplateEntity.PackageIdForCustomerGroup))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.WindowsAutopilotTemplateEntity.Subscriptions))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.WindowsAutopilotTemplateEntity.WindowsAutopilotIntuneSettingsProfiles))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.WindowsAutopilotTemplateEntity.PackageGuidForCustomerGroup))]
    public static partial TalleRex.EnterpriseServer.Code.Data.Entity.Entities.WindowsAutopilotTemplateEntity? ToWindowsAutopilotTemplateEntity(this TalleRex.EnterpriseServer.Base.WindowsAgent.WindowsAutopilotTemplate.WindowsAutopilotTemplate? source);
}
