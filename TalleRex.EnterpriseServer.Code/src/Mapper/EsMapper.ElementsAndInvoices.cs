/*
 * Maps between the database entity types and the domain and provider models for Exchange accounts,
 * asset manager records, Teams and Azure Monitor settings, partner invoices and peer roles. Most
 * methods are partial declarations whose bodies Mapperly generates from their attributes, and the
 * small private methods forward a single type pair to an existing mapping. For partner invoice
 * items, each public wrapper rejects a null source, calls a private Core mapping that skips some
 * fields, and then fills those fields by hand. The hand-filled fields are comma-joined product
 * qualifiers and, for Azure report items, built resource identifiers, categories and billing
 * values.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Riok.Mapperly.Abstractions;

namespace TalleRex.EnterpriseServer.Code.Mapper;

public static partial class EsMapper
{
    /// <summary>
    /// Default = true makes this the mapping Mapperly picks whenever generated code needs to
    /// convert this entity type to ExchangeAccount, and NotNullIfNotNull tells nullable analysis
    /// that a non-null source gives a non-null result.
    /// </summary>
    [UserMapping(Default = true)]
    [return: NotNullIfNotNull(nameof(source))]
    public static partial TalleRex.Providers.Base.HostedSolution.ExchangeAccount? ToExchangeAccount(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.ExchangeAccountsDecryptedEntity? source);

    /// <summary>
    /// Each of these private one-line methods forwards to the matching mapping for the same type
    /// pair. Mapperly treats user-implemented methods in the mapper class as mappings it can call,
    /// so generated code converting collections or nested members of these types goes through them.
    /// </summary>
    private static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AssetManagerArchivedAssetLogsEntity? ToAssetManagerArchivedAssetLogsEntityElement(TalleRex.EnterpriseServer.Base.AssetManager.ArchivedAssetLogs? source) => ToAssetManagerArchivedAssetLogsEntity(source);

    private static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AssetManagerArchivedAssetPropertiesEntity? ToAssetManagerArchivedAssetPropertiesEntityElement(TalleRex.EnterpriseServer.Base.AssetManager.ArchivedAssetProperties? source) => ToAssetManagerArchivedAssetPropertiesEntity(source);

    private static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AssetManagerArchivedAssetTagsEntity? ToAssetManagerArchivedAssetTagsEntityElement(TalleRex.EnterpriseServer.Base.AssetManager.ArchivedAssetTags? source) => ToAssetManagerArchivedAssetTagsEntity(source);

    private static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AssetManagerAssetPredecessorPropertiesEntity? ToAssetManagerAssetPredecessorPropertiesEntityElement(TalleRex.EnterpriseServer.Base.AssetManager.AssetManagerAssetProperty? source) => ToAssetManagerAssetPredecessorPropertiesEntity(source);

    private static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AssetManagerAssetPropertiesEntity? ToAssetManagerAssetPropertiesEntityElement(TalleRex.EnterpriseServer.Base.AssetManager.AssetManagerAssetProperty? source) => ToAssetManagerAssetPropertiesEntity(source);

    private static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AssetManagerAssetTypePropertiesEntity? ToAssetManagerAssetTypePropertiesEntityElement(TalleRex.EnterpriseServer.Base.AssetManager.AssetManagerAssetTypeProperty? source) => ToAssetManagerAssetTypePropertiesEntity(source);

    private static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AssetManagerDeviceMappingPropertyEntity? ToAssetManagerDeviceMappingPropertyEntityElement(TalleRex.EnterpriseServer.Base.AssetManager.AssetManagerDeviceMappingProperty? source) => ToAssetManagerDeviceMappingPropertyEntity(source);

    private static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.MicrosoftProductsServicePlansEntity? ToMicrosoftProductsServicePlansEntityElement(TalleRex.EnterpriseServer.Base.Azure.MicrosoftProductServicePlan? source) => ToMicrosoftProductsServicePlansEntity(source);

    private static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TimeEntryPointsEntity? ToTimeEntryPointsEntityElement(TalleRex.EnterpriseServer.Base.CheckIn.TimeEntryPoint? source) => ToTimeEntryPointsEntity(source);

    private static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.IntuneEspOrganizationProfileEntity? ToIntuneEspOrganizationProfileEntityElement(TalleRex.EnterpriseServer.Base.Intune.IntuneEspOrganizationProfile? source) => ToIntuneEspOrganizationProfileEntity(source);

    private static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.IntuneEspProfileAssignmentEntity? ToIntuneEspProfileAssignmentEntityElement(TalleRex.EnterpriseServer.Base.Intune.IntuneEspProfileAssignment? source) => ToIntuneEspProfileAssignmentEntity(source);

    private static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PeerRoleModulesEntity? ToPeerRoleModulesEntityElement(TalleRex.EnterpriseServer.Base.Users.PeerRoles.PeerRoleModule? source) => ToPeerRoleModulesEntity(source);

    private static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.DeviceEntity? ToDeviceEntityElement(TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo? source) => ToDeviceEntity(source);

    private static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.VeeamO365JobSessionLogsEntity? ToVeeamO365JobSessionLogsEntityElement(TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365.VeeamO365JobSessionLog? source) => ToVeeamO365JobSessionLogsEntity(source);

    /// <summary>
    /// Takes a non-null entity, so callers on this path never see a null result, unlike the
    /// nullable element wrappers above.
    /// </summary>
    private static TalleRex.EnterpriseServer.Base.AssetManager.AssetManagerAssetProperty ToAssetManagerAssetPropertyNotNullToNullable(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AssetManagerAssetPropertiesEntity source) => ToAssetManagerAssetProperty(source);

    /// <summary>
    /// Converts a live asset property entity into its archived entity type by forwarding to the
    /// archived-properties mapping for this type pair.
    /// </summary>
    private static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AssetManagerArchivedAssetPropertiesEntity ToAssetManagerArchivedAssetPropertiesEntityNotNullToNotNull(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AssetManagerAssetPropertiesEntity source) => ToAssetManagerArchivedAssetPropertiesEntity(source);

    /// <summary>
    /// Turns an assets log entity into an archived asset log entity by the same forwarding pattern.
    /// </summary>
    private static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AssetManagerArchivedAssetLogsEntity ToAssetManagerArchivedAssetLogsEntityNotNullToNotNull(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AssetsLogEntity source) => ToAssetManagerArchivedAssetLogsEntity(source);

    private static TalleRex.EnterpriseServer.Base.CheckIn.TimeEntryPoint ToTimeEntryPointNotNullToNullable(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TimeEntryPointsEntity source) => ToTimeEntryPoint(source);

    private static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AlertsEmailReceiversEntity? ToAlertsEmailReceiversEntityElement(TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.EmailReceiver? source) => ToAlertsEmailReceiversEntity(source);

    private static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.AlertsMetricCriteriasEntity? ToAlertsMetricCriteriasEntityElement(TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor.MetricCriteriaObject? source) => ToAlertsMetricCriteriasEntity(source);

    private static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsEmergencyNumbersEntity? ToTeamsEmergencyNumbersEntityElement(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.EmergencyNumber? source) => ToTeamsEmergencyNumbersEntity(source);

    private static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsNormalizationRulesEntity? ToTeamsNormalizationRulesEntityElement(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.NormalizationRule? source) => ToTeamsNormalizationRulesEntity(source);

    private static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsOnlinePstnUsagesEntity? ToTeamsOnlinePstnUsagesEntityElement(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.OnlinePstnUsage? source) => ToTeamsOnlinePstnUsagesEntity(source);

    private static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TeamsUsersEntity? ToTeamsUsersEntityElement(TalleRex.Providers.Base.MicrosoftOnlineServices.Teams.TeamsUser? source) => ToTeamsUsersEntity(source);

    /// <summary>
    /// Generated mapping from a provider partner invoice to its entity, usable as an extension
    /// method on the invoice.
    /// </summary>
    [UserMapping(Default = true)]
    [return: NotNullIfNotNull(nameof(source))]
    public static partial TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PartnerInvoicesEntity? ToPartnerInvoicesEntity(this TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.PartnerInvoice? source);

    /// <summary>
    /// Reverse of the mapping above, from the stored invoice entity back to the provider model.
    /// </summary>
    [UserMapping(Default = true)]
    [return: NotNullIfNotNull(nameof(source))]
    public static partial TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.PartnerInvoice? ToPartnerInvoice(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PartnerInvoicesEntity? source);

    /// <summary>
    /// The qualifiers are a string array on the provider side and a single string on the entity, so
    /// Mapperly is told to leave that target unset and the public wrapper below fills it.
    /// </summary>
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PartnerInvoiceItemsEntity.ProductQualifiers))]
    [UserMapping(Default = true)]
    [return: NotNullIfNotNull(nameof(source))]
    private static partial TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PartnerInvoiceItemsEntity? ToPartnerInvoiceItemsEntityCore(TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.PartnerInvoiceItem? source);

    /// <summary>
    /// Ignore = true keeps Mapperly from using this hand-written wrapper inside generated code, so
    /// generated mappings reach the Core method instead.
    /// </summary>
    [UserMapping(Ignore = true)]
    public static TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PartnerInvoiceItemsEntity? ToPartnerInvoiceItemsEntity(this TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.PartnerInvoiceItem? source)
    {
        // Checked first so the Core call below always receives a non-null source and its result
        // can be stored as non-null.
        if (source == null)
        {
            return null;
        }

        TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PartnerInvoiceItemsEntity target =
            ToPartnerInvoiceItemsEntityCore(source);

        // Joins the qualifiers with commas, for example ["A", "B"] becomes "A,B" and an empty
        // array becomes an empty string, while a null array stays null.
        target.ProductQualifiers = source.ProductQualifiers == null
            ? null
            : string.Join(",", source.ProductQualifiers);

        return target;
    }

    /// <summary>
    /// Mirrors the entity-to-item Core mapping, leaving the qualifier array for the wrapper to
    /// build from the stored string.
    /// </summary>
    [MapperIgnoreTarget(nameof(TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.PartnerInvoiceItem.ProductQualifiers))]
    [UserMapping(Default = true)]
    [return: NotNullIfNotNull(nameof(source))]
    private static partial TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.PartnerInvoiceItem? ToPartnerInvoiceItemCore(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PartnerInvoiceItemsEntity? source);

    /// <summary>
    /// Public counterpart of the Core mapping, excluded from generated code by Ignore = true.
    /// </summary>
    [UserMapping(Ignore = true)]
    public static TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.PartnerInvoiceItem? ToPartnerInvoiceItem(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PartnerInvoiceItemsEntity? source)
    {
        if (source == null)
        {
            return null;
        }

        TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.PartnerInvoiceItem target =
            ToPartnerInvoiceItemCore(source);

        // Splits the stored string back into an array, for example "A,B" gives ["A", "B"]. Empty
        // entries are dropped, so an empty string gives an empty array, and a null column also
        // gives an empty array rather than null. A qualifier that itself contained a comma would
        // come back as two entries.
        target.ProductQualifiers = source.ProductQualifiers?.Split(
            ',',
            StringSplitOptions.RemoveEmptyEntries) ?? Array.Empty<string>();

        return target;
    }

    /// <summary>
    /// Renames entity fields to invoice item fields: product name to resource subcategory, SKU name
    /// to resource name, unit type to unit, quantity to billable consumption and total to rounded
    /// cost. The three ignored targets are computed in the wrapper below.
    /// </summary>
    [MapProperty(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PartnerInvoiceItemsEntity.ProductName), nameof(TalleRex.EnterpriseServer.Base.Azure.AzureEcInvoiceItem.ResourceSubcategory))]
    [MapProperty(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PartnerInvoiceItemsEntity.SkuName), nameof(TalleRex.EnterpriseServer.Base.Azure.AzureEcInvoiceItem.ResourceName))]
    [MapProperty(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PartnerInvoiceItemsEntity.UnitType), nameof(TalleRex.EnterpriseServer.Base.Azure.AzureEcInvoiceItem.Unit))]
    [MapProperty(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PartnerInvoiceItemsEntity.Quantity), nameof(TalleRex.EnterpriseServer.Base.Azure.AzureEcInvoiceItem.ConsumedBillable))]
    [MapProperty(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PartnerInvoiceItemsEntity.Total), nameof(TalleRex.EnterpriseServer.Base.Azure.AzureEcInvoiceItem.CostRounded))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Base.Azure.AzureEcInvoiceItem.ResourceId))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Base.Azure.AzureEcInvoiceItem.ResourceUri))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Base.Azure.AzureEcInvoiceItem.ResourceCategory))]
    [UserMapping(Default = true)]
    [return: NotNullIfNotNull(nameof(source))]
    private static partial TalleRex.EnterpriseServer.Base.Azure.AzureEcInvoiceItem? ToAzureEcInvoiceItemCore(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PartnerInvoiceItemsEntity? source);

    /// <summary>
    /// Builds an Azure EC invoice item from a stored partner invoice item. It returns null for a
    /// null source and otherwise adds the identifier, URI and category fields that the Core mapping
    /// leaves empty.
    /// </summary>
    [UserMapping(Ignore = true)]
    public static TalleRex.EnterpriseServer.Base.Azure.AzureEcInvoiceItem? ToAzureEcInvoiceItem(this TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PartnerInvoiceItemsEntity? source)
    {
        if (source == null)
        {
            return null;
        }

        TalleRex.EnterpriseServer.Base.Azure.AzureEcInvoiceItem target =
            ToAzureEcInvoiceItemCore(source);

        // Guid.Empty in "D" format with trailing zeros trimmed leaves "00000000-0000-0000-0000-",
        // and the Id padded to twelve digits completes a GUID-shaped string, so an Id of 42 gives
        // "00000000-0000-0000-0000-000000000042". Ids longer than twelve digits are not truncated
        // by the custom format.
        target.ResourceId = Guid.Empty.ToString("D").TrimEnd('0') + source.Id.ToString("000000000000");
        // Joins the three identifiers with colons, for example "P1:S1:A1". A null part is rendered
        // as an empty string by interpolation, giving for instance "P1::A1".
        target.ResourceUri = $"{source.ProductId}:{source.SkuId}:{source.AvailabilityId}";
        // String equality here is ordinal and case-sensitive, so only the exact value "Azure" is
        // replaced by "Reservations, etc." and every other category, including null, is copied
        // unchanged.
        target.ResourceCategory = source.ProductCategory == "Azure"
            ? "Reservations, etc."
            : source.ProductCategory;

        return target;
    }

    /// <summary>
    /// Maps the same entity to a consumed report item, taking the consumed amount from the billable
    /// quantity. The ignored targets are either set by the wrapper below or, for ConsumedUnit, left
    /// at the type's default.
    /// </summary>
    [MapProperty(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PartnerInvoiceItemsEntity.ProductName), nameof(TalleRex.EnterpriseServer.Base.Azure.ConsumedReportItem.ResourceSubcategory))]
    [MapProperty(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PartnerInvoiceItemsEntity.SkuName), nameof(TalleRex.EnterpriseServer.Base.Azure.ConsumedReportItem.ResourceName))]
    [MapProperty(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PartnerInvoiceItemsEntity.UnitType), nameof(TalleRex.EnterpriseServer.Base.Azure.ConsumedReportItem.Unit))]
    [MapProperty(nameof(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PartnerInvoiceItemsEntity.BillableQuantity), nameof(TalleRex.EnterpriseServer.Base.Azure.ConsumedReportItem.Consumed))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Base.Azure.ConsumedReportItem.ConsumedUnit))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Base.Azure.ConsumedReportItem.StartDateTime))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Base.Azure.ConsumedReportItem.StartDateTimeUtc))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Base.Azure.ConsumedReportItem.EndDateTime))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Base.Azure.ConsumedReportItem.EndDateTimeUtc))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Base.Azure.ConsumedReportItem.ResourceId))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Base.Azure.ConsumedReportItem.ResourceUri))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Base.Azure.ConsumedReportItem.ResourceCategory))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Base.Azure.ConsumedReportItem.IsAccounted))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Base.Azure.ConsumedReportItem.IsFromPartnerInvoice))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Base.Azure.ConsumedReportItem.PartnerInvoiceNotBilled))]
    [MapperIgnoreTarget(nameof(TalleRex.EnterpriseServer.Base.Azure.ConsumedReportItem.BillableItem))]
    [UserMapping(Default = true)]
    [return: NotNullIfNotNull(nameof(source))]
    private static partial TalleRex.EnterpriseServer.Base.Azure.ConsumedReportItem? ToConsumedReportItemCore(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PartnerInvoiceItemsEntity? source);

    /// <summary>
    /// Produces a report row for a partner invoice item. Beyond the Core mapping it sets charge
    /// dates, the same id, URI and category values as the EC invoice item mapping, accounting flags
    /// and a billable item.
    /// </summary>
    [UserMapping(Ignore = true)]
    public static TalleRex.EnterpriseServer.Base.Azure.ConsumedReportItem? ToConsumedReportItem(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PartnerInvoiceItemsEntity? source)
    {
        if (source == null)
        {
            return null;
        }

        TalleRex.EnterpriseServer.Base.Azure.ConsumedReportItem target =
            ToConsumedReportItemCore(source);

        // Both charge dates must be present: the null-forgiving .Value throws
        // InvalidOperationException when either is null. The local and UTC properties both receive
        // the UTC value.
        target.StartDateTime = source.ChargeStartDate!.Value.UtcDateTime;
        target.StartDateTimeUtc = source.ChargeStartDate!.Value.UtcDateTime;
        target.EndDateTime = source.ChargeEndDate!.Value.UtcDateTime;
        target.EndDateTimeUtc = source.ChargeEndDate!.Value.UtcDateTime;
        // Same construction as the EC invoice item mapping, so an item with Id 42 gets the same
        // resource id in both outputs.
        target.ResourceId = Guid.Empty.ToString("D").TrimEnd('0') + source.Id.ToString("000000000000");
        target.ResourceUri = $"{source.ProductId}:{source.SkuId}:{source.AvailabilityId}";
        target.ResourceCategory = source.ProductCategory == "Azure"
            ? "Reservations, etc."
            : source.ProductCategory;
        // The item counts as accounted exactly when it is linked to an EC invoice id.
        target.IsAccounted = source.AzureEcInvoiceId.HasValue;
        // Always true on this path, which marks every row built here as coming from a partner
        // invoice.
        target.IsFromPartnerInvoice = true;
        // Reads the related invoice through its navigation property, so the invoice must be loaded
        // with the item or this line throws on a null navigation.
        target.PartnerInvoiceNotBilled = !source.InvoiceNumberNavigation.Billed;
        // Effective unit price and billable quantity must both be non-null, since .Value throws
        // otherwise. Both are converted to double for the billable item.
        target.BillableItem = new TalleRex.EnterpriseServer.Base.Azure.BillableItem
        {
            Price = (double)source.EffectiveUnitPrice!.Value,
            Quantity = (double)source.BillableQuantity!.Value
        };

        return target;
    }

    /// <summary>
    /// Generated mapping from the domain peer role to its entity, registered as the default for
    /// this type pair.
    /// </summary>
    [UserMapping(Default = true)]
    [return: NotNullIfNotNull(nameof(source))]
    public static partial TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PeerRolesEntity? ToPeerRolesEntity(TalleRex.EnterpriseServer.Base.Users.PeerRoles.PeerRole? source);

    /// <summary>
    /// Reverse mapping from the peer role entity back to the domain model.
    /// </summary>
    [UserMapping(Default = true)]
    [return: NotNullIfNotNull(nameof(source))]
    public static partial TalleRex.EnterpriseServer.Base.Users.PeerRoles.PeerRole? ToPeerRole(TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PeerRolesEntity? source);
}
