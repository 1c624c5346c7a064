/*
 * Converts between Windows Defender ATP provider models and database entities, and between
 * database entities and the server's domain types for risky users, background tasks, email
 * signature groups, Office 365 resource groups and user roles. The bodiless partial methods are
 * filled in by the Mapperly source generator, which copies same-named properties; MapProperty
 * renames a source property onto a differently named target. User roles carry many child
 * collections, so each direction pairs a generated core mapping that skips those collections
 * (MapperIgnoreTarget) with a hand-written method that runs it first and then deals with the
 * collections.
 */
using System;
using System.Linq;
using Riok.Mapperly.Abstractions;

namespace TalleRex.EnterpriseServer.Code.Mapper;

public static partial class EsMapper
{
    // AzureDefenderVulnerabilityEntity
    public static partial Data.Entity.Entities.AzureDefenderVulnerabilityEntity? ToAzureDefenderVulnerabilityEntity(Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP.WindowsDefenderVulnerability? source);

    // AzureDefenderMachineRecommendationEntity
    [MapProperty(nameof(Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP.WindowsDefenderRecommendation.Id), nameof(Data.Entity.Entities.AzureDefenderMachineRecommendationEntity.RecommendationId))]
    public static partial Data.Entity.Entities.AzureDefenderMachineRecommendationEntity? ToAzureDefenderMachineRecommendationEntity(this Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP.WindowsDefenderRecommendation? source);

    // AzureDefenderMachineVulnerabilityEntity
    [MapProperty(nameof(Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP.WindowsDefenderVulnerability.Id), nameof(Data.Entity.Entities.AzureDefenderMachineVulnerabilityEntity.VulnerabilityId))]
    public static partial Data.Entity.Entities.AzureDefenderMachineVulnerabilityEntity? ToAzureDefenderMachineVulnerabilityEntity(this Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP.WindowsDefenderVulnerability? source);

    // AzureDefenderMachineEntity
    public static partial Data.Entity.Entities.AzureDefenderMachineEntity? ToAzureDefenderMachineEntity(this Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP.WindowsDefenderMachine? source);

    // AzureDefenderMachineIpEntity
    public static partial Data.Entity.Entities.AzureDefenderMachineIpEntity? ToAzureDefenderMachineIpEntity(Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP.WindowsDefenderMachineIpAddress? source);

    // RiskyUser
    [MapProperty(nameof(Data.Entity.Entities.ConnectWiseRiskDetectionTicketsEntity.AzureObjectId), nameof(Base.MicrosoftOnlineServices.RiskyUser.UserId))]
    public static partial Base.MicrosoftOnlineServices.RiskyUser? ToRiskyUser(Data.Entity.Entities.ConnectWiseRiskDetectionTicketsEntity? source);

    // BackgroundTask
    public static partial Base.Tasks.BackgroundTask? ToBackgroundTask(Data.Entity.Entities.BackgroundTasksEntity? source);

    // BackgroundTaskParameter
    public static partial Base.Tasks.BackgroundTaskParameter? ToBackgroundTaskParameter(Data.Entity.Entities.BackgroundTaskParametersEntity? source);

    // EmailSignatureGroup
    public static partial Base.HostedSolution.EmailSignatureGroup? ToEmailSignatureGroup(Data.Entity.Entities.EmailSignatureGroupsEntity? source);

    // EmailSignatureGroupsEntity
    public static partial Data.Entity.Entities.EmailSignatureGroupsEntity? ToEmailSignatureGroupsEntity(Base.HostedSolution.EmailSignatureGroup? source);

    // EmailSignature
    public static partial Providers.Base.HostedSolution.EmailSignature? ToEmailSignature(Data.Entity.Entities.EmailSignaturesEntity? source);

    // O365ResourceGroup
    public static partial Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup? ToO365ResourceGroup(Data.Entity.Entities.O365ResourceGroupsEntity? source);

    // O365ResourceGroupsEntity
    public static partial Data.Entity.Entities.O365ResourceGroupsEntity? ToO365ResourceGroupsEntity(Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup? source);

    // UserRoleDefinition
    [MapperIgnoreTarget(nameof(Base.HostedSolution.UserRoleDefinition.SecurityGroups))]
    [MapperIgnoreTarget(nameof(Base.HostedSolution.UserRoleDefinition.Microsoft365Groups))]
    [MapperIgnoreTarget(nameof(Base.HostedSolution.UserRoleDefinition.DistributionLists))]
    [MapperIgnoreTarget(nameof(Base.HostedSolution.UserRoleDefinition.RdsCollectionIds))]
    [MapperIgnoreTarget(nameof(Base.HostedSolution.UserRoleDefinition.SharedFolders))]
    [MapperIgnoreTarget(nameof(Base.HostedSolution.UserRoleDefinition.LicensesOffers))]
    [MapperIgnoreTarget(nameof(Base.HostedSolution.UserRoleDefinition.SharedFoldersPermission))]
    [MapperIgnoreTarget(nameof(Base.HostedSolution.UserRoleDefinition.SiteListPermissions))]
    [MapperIgnoreTarget(nameof(Base.HostedSolution.UserRoleDefinition.IntuneOrgApps))]
    [MapperIgnoreTarget(nameof(Base.HostedSolution.UserRoleDefinition.FullAccessUsers))]
    [MapperIgnoreTarget(nameof(Base.HostedSolution.UserRoleDefinition.SendAsUsers))]
    [MapperIgnoreTarget(nameof(Base.HostedSolution.UserRoleDefinition.SendOnBehalfUsers))]
    private static partial Base.HostedSolution.UserRoleDefinition? ToUserRoleDefinitionCore(Data.Entity.Entities.UserRolesEntity? source);

    /// <summary>
    /// Builds the domain role in two steps: the generated core copies the scalar properties, then
    /// each collection the core ignores is flattened from its child entity rows into plain values.
    /// </summary>
    public static Base.HostedSolution.UserRoleDefinition? ToUserRoleDefinition(Data.Entity.Entities.UserRolesEntity? source)
    {
        // A null entity gives a null role without running either step.
        if (source is null)
            return null;
        // The source is already known to be non-null here, so the null-forgiving operator asserts
        // that the generated mapping returned an object.
        var dest = ToUserRoleDefinitionCore(source)!;
        // Rows whose Name is null, empty or whitespace are dropped, so names ["Sales", " ", null]
        // give ["Sales"].
        dest.SecurityGroups = source.UserRoleGroups
            .Where(g => !string.IsNullOrWhiteSpace(g.Name))
            .Select(g => g.Name!)
            .ToArray();
        // Unlike SecurityGroups and LicensesOffers, this list and the ones below are not filtered,
        // so each related row gives exactly one element.
        dest.Microsoft365Groups = source.UserRoleMicrosoft365Groups
            .Select(g => g.MailNickname!)
            .ToArray();
        // One distribution list name per UserRoleDLists row, in the order the rows are enumerated.
        dest.DistributionLists = source.UserRoleDLists
            .Select(d => d.Name!)
            .ToArray();
        // The RDS collection ids are copied as they are, with no lookup or conversion.
        dest.RdsCollectionIds = source.UserRoleRdsCollections
            .Select(r => r.RdsCollectionId)
            .ToArray();
        // Only the folder names are kept here; the access level is read separately on the next
        // step.
        dest.SharedFolders = source.UserRoleShareFolders
            .Select(s => s.ShareFolder!)
            .ToArray();
        // Offer ids that are null, empty or whitespace are skipped, the same way as group names.
        dest.LicensesOffers = source.UserRoleLicenses
            .Where(s => !string.IsNullOrWhiteSpace(s.OfferId))
            .Select(s => s.OfferId!)
            .ToArray();
        // The role holds a single access type for all shared folders, taken from the first folder
        // row, so folders [A "Read", B "Write"] give "Read". With no folder rows it is an empty
        // string, not null.
        dest.SharedFoldersPermission = source.UserRoleShareFolders.FirstOrDefault() != null
            ? source.UserRoleShareFolders.First().AccessType!
            : string.Empty;
        // Each SharePoint permission row becomes a site list plus a permission. SiteListId is
        // stored as a string and parsed with new Guid, which throws FormatException when the text
        // is not a valid GUID. The stored Permission is cast to RoleDefinition. Unlike the other
        // collections this one is built as a List rather than an array.
        dest.SiteListPermissions = source.UserRoleSharePointPermissions
            .Select(s => new SiteListPermission
            {
                SiteList = new Base.SharePointOnline.SiteListOfSite
                {
                    SiteUrl = s.SiteUrl!,
                    Id = new Guid(s.SiteListId!),
                    Name = s.Name!
                },
                Permission = (Providers.Base.MicrosoftOnlineServices.SharePointOnline.RoleDefinition)s.Permission!
            })
            .ToList()!;
        // Intune app org ids are copied straight from the join rows.
        dest.IntuneOrgApps = source.UserRoleIntuneAppsOrgs
            .Select(a => a.IntuneAppOrgId)
            .ToArray();
        // Only the account name of each full-access user is kept.
        dest.FullAccessUsers = source.UserRoleFullAccessUsers
            .Select(u => u.AccountName!)
            .ToArray();
        // Only the account name of each send-as user is kept.
        dest.SendAsUsers = source.UserRoleSendAsUsers
            .Select(u => u.AccountName!)
            .ToArray();
        // Only the account name of each send-on-behalf user is kept.
        dest.SendOnBehalfUsers = source.UserRoleSendOnBehalfUsers
            .Select(u => u.AccountName!)
            .ToArray();
        return dest;
    }

    // UserRolesEntity
    [MapperIgnoreTarget(nameof(Data.Entity.Entities.UserRolesEntity.UserRoleGroups))]
    [MapperIgnoreTarget(nameof(Data.Entity.Entities.UserRolesEntity.UserRoleMicrosoft365Groups))]
    [MapperIgnoreTarget(nameof(Data.Entity.Entities.UserRolesEntity.UserRoleDLists))]
    [MapperIgnoreTarget(nameof(Data.Entity.Entities.UserRolesEntity.UserRoleRdsCollections))]
    [MapperIgnoreTarget(nameof(Data.Entity.Entities.UserRolesEntity.UserRoleLicenses))]
    [MapperIgnoreTarget(nameof(Data.Entity.Entities.UserRolesEntity.UserRoleSharePointPermissions))]
    [MapperIgnoreTarget(nameof(Data.Entity.Entities.UserRolesEntity.UserRoleShareFolders))]
    [MapperIgnoreTarget(nameof(Data.Entity.Entities.UserRolesEntity.UserRoleIntuneAppsOrgs))]
    [MapperIgnoreTarget(nameof(Data.Entity.Entities.UserRolesEntity.UserRoleFullAccessUsers))]
    [MapperIgnoreTarget(nameof(Data.Entity.Entities.UserRolesEntity.UserRoleSendAsUsers))]
    [MapperIgnoreTarget(nameof(Data.Entity.Entities.UserRolesEntity.UserRoleSendOnBehalfUsers))]
    [MapperIgnoreTarget(nameof(Data.Entity.Entities.UserRolesEntity.TemplateId))]
    [MapperIgnoreTarget(nameof(Data.Entity.Entities.UserRolesEntity.TemplateAppliedDate))]
    private static partial Data.Entity.Entities.UserRolesEntity? ToUserRolesEntityCore(Base.HostedSolution.UserRoleDefinition? source);

    /// <summary>
    /// Reverse direction for a new entity: the generated core copies the scalars and skips the
    /// child collections and the template fields.
    /// </summary>
    public static Data.Entity.Entities.UserRolesEntity? ToUserRolesEntity(Base.HostedSolution.UserRoleDefinition? source)
    {
        // A null role gives a null entity.
        if (source is null)
            return null;
        var dest = ToUserRolesEntityCore(source)!;
        // Passes false as the third argument, while the update path below passes true; that flag
        // is the only difference between the two calls.
        ApplyUserRolesEntity(source, dest, false);
        return dest;
    }

    /// <summary>
    /// Writes a role onto an existing entity instead of creating one, so neither argument may be
    /// null.
    /// </summary>
    public static void UpdateUserRolesEntity(Base.HostedSolution.UserRoleDefinition source, Data.Entity.Entities.UserRolesEntity dest)
    {
        // The core update has to run before ApplyUserRolesEntity, because both write to the same
        // dest object and the apply step must come last.
        UpdateUserRolesEntityCore(source, dest);
        ApplyUserRolesEntity(source, dest, true);
    }
}
