/*
 * Converts asset-manager domain objects to and from their database entity classes. Mapperly
 * generates most conversions at compile time from the partial method signatures and the
 * attributes. The class holds no state, so the methods can be called in any order. Three private
 * generated "Core" methods are each wrapped by a hand-written public method. The wrapper returns
 * null for null input, runs the core and then fills fields from a related entity: a property's
 * data type, a log's user display name, and an archived property's type details. Separate pairs
 * cover replaced assets (predecessors) and archived assets.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Riok.Mapperly.Abstractions;
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Mapper;

[Mapper(
    UseDeepCloning = true,
    IgnoreObsoleteMembersStrategy = IgnoreObsoleteMembersStrategy.Both,
    PropertyNameMappingStrategy = PropertyNameMappingStrategy.CaseInsensitive
)]
public static partial class EsMapper
{
    // ReSharper disable once InconsistentNaming
    [return: NotNullIfNotNull("source")]
    public static partial AssetManagerSection? ToAssetManagerSection(AssetManagerSectionsEntity? source);
    /// <summary>
    /// Like every generated mapping here without attributes, members are paired by name ignoring
    /// case, obsolete members on either side are skipped, and nested objects are deep-cloned rather
    /// than shared with the source.
    /// </summary>
    [return: NotNullIfNotNull("source")]
    public static partial AssetManagerSectionsEntity? ToAssetManagerSectionsEntity(AssetManagerSection? source);
    [return: NotNullIfNotNull("source")]
    public static partial AssetManagerCategory? ToAssetManagerCategory(AssetManagerCategoriesEntity? source);
    [return: NotNullIfNotNull("source")]
    public static partial AssetManagerCategoriesEntity? ToAssetManagerCategoriesEntity(AssetManagerCategory? source);
    /// <summary>
    /// Being an extension method, this can be called as asset.ToAssetManagerAssetsEntity(); the
    /// domain Properties list fills the entity's AssetManagerAssetProperties collection.
    /// </summary>
    [MapProperty(nameof(AssetManagerAsset.Device), nameof(AssetManagerAssetsEntity.Device))]
    [MapProperty(nameof(AssetManagerAsset.Properties), nameof(AssetManagerAssetsEntity.AssetManagerAssetProperties))]
    [return: NotNullIfNotNull("source")]
    public static partial AssetManagerAssetsEntity? ToAssetManagerAssetsEntity(this AssetManagerAsset? source);
    /// <summary>
    /// Reverse of the mapping above, with the same two member pairs turned around, so the entity's
    /// property collection becomes Properties.
    /// </summary>
    [MapProperty(nameof(AssetManagerAssetsEntity.Device), nameof(AssetManagerAsset.Device))]
    [MapProperty(nameof(AssetManagerAssetsEntity.AssetManagerAssetProperties), nameof(AssetManagerAsset.Properties))]
    [return: NotNullIfNotNull("source")]
    public static partial AssetManagerAsset? ToAssetManagerAsset(this AssetManagerAssetsEntity? source);
    /// <summary>
    /// Id and AssetId stay at their defaults on the new entity instead of being taken from the
    /// domain property.
    /// </summary>
    [MapperIgnoreTarget(nameof(AssetManagerAssetPropertiesEntity.Id))]
    [MapperIgnoreTarget(nameof(AssetManagerAssetPropertiesEntity.AssetId))]
    [return: NotNullIfNotNull("source")]
    public static partial AssetManagerAssetPropertiesEntity? ToAssetManagerAssetPropertiesEntity(this AssetManagerAssetProperty? source);
    /// <summary>
    /// Generated part of the conversion; the public wrapper below sets ValueType afterwards from
    /// the related Property entity.
    /// </summary>
    [return: NotNullIfNotNull("source")]
    private static partial AssetManagerAssetProperty? ToAssetManagerAssetPropertyCore(AssetManagerAssetPropertiesEntity? source);
    public static AssetManagerAssetProperty? ToAssetManagerAssetProperty(AssetManagerAssetPropertiesEntity? source)
    {
        // The null check has to come first: the assignment below dereferences the core's result,
        // which is non-null only for a non-null source.
        if (source == null)
            return null;

        var property = ToAssetManagerAssetPropertyCore(source);
        // The data type comes from the linked Property row, e.g. Property.Type 3 gives
        // (AssetManagerDataType)3; with no linked Property the value 0 is cast instead.
        property.ValueType = (AssetManagerDataType)(source.Property?.Type ?? 0);

        return property;
    }
    /// <summary>
    /// Domain Properties fill the entity's AssetManagerAssetTypeProperties collection; the next
    /// method maps it back the other way.
    /// </summary>
    [MapProperty(nameof(AssetManagerAssetType.Properties), nameof(AssetManagerAssetTypesEntity.AssetManagerAssetTypeProperties))]
    [return: NotNullIfNotNull("source")]
    public static partial AssetManagerAssetTypesEntity? ToAssetManagerAssetTypesEntity(this AssetManagerAssetType? source);
    [MapProperty(nameof(AssetManagerAssetTypesEntity.AssetManagerAssetTypeProperties), nameof(AssetManagerAssetType.Properties))]
    [return: NotNullIfNotNull("source")]
    public static partial AssetManagerAssetType? ToAssetManagerAssetType(this AssetManagerAssetTypesEntity? source);
    [return: NotNullIfNotNull("source")]
    public static partial AssetManagerAssetTypePropertiesEntity? ToAssetManagerAssetTypePropertiesEntity(AssetManagerAssetTypeProperty? source);
    [return: NotNullIfNotNull("source")]
    public static partial AssetManagerAssetTypeProperty? ToAssetManagerAssetTypeProperty(this AssetManagerAssetTypePropertiesEntity? source);
    /// <summary>
    /// Generated part of the log conversion; UserName is set by the wrapper below from the linked
    /// User.
    /// </summary>
    [return: NotNullIfNotNull("source")]
    private static partial AssetsLog? ToAssetsLogCore(AssetsLogEntity? source);
    public static AssetsLog? ToAssetsLog(AssetsLogEntity? source)
    {
        if (source == null)
            return null;

        var log = ToAssetsLogCore(source);
        // The name reads "username / first last" with both name parts passed through
        // CYNEDEXDecryptString, and trailing spaces and slashes are trimmed: username "u1" with
        // empty or null names gives "u1 /  ", trimmed to "u1"; with first name "A" and no last
        // name it gives "u1 / A". A missing User gives null.
        log.UserName = source.User == null
            ? null
            : $"{source.User.Username} / {EnterpriseServerContext.CYNEDEXDecryptString(source.User.FirstName)} {EnterpriseServerContext.CYNEDEXDecryptString(source.User.LastName)}".TrimEnd(' ', '/');

        return log;
    }
    /// <summary>
    /// The entity's predecessor property collection becomes Properties; its elements go through the
    /// predecessor property mapping that follows.
    /// </summary>
    [MapProperty(nameof(AssetManagerAssetPredecessorsEntity.AssetManagerAssetPredecessorProperties), nameof(AssetManagerAssetPredecessor.Properties))]
    [return: NotNullIfNotNull("source")]
    public static partial AssetManagerAssetPredecessor? ToAssetManagerAssetPredecessor(AssetManagerAssetPredecessorsEntity? source);
    [return: NotNullIfNotNull("source")]
    public static partial AssetManagerAssetPredecessorProperty? ToAssetManagerAssetPredecessorProperty(AssetManagerAssetPredecessorPropertiesEntity? source);
    /// <summary>
    /// Stores an asset as a predecessor row: the asset's Id goes into AssetId, while the row's own
    /// Id and its device collection are left unset. IsActive is converted through ToBool.
    /// </summary>
    [MapperIgnoreTarget(nameof(AssetManagerAssetPredecessorsEntity.AssetManagerAssetPredecessorDevices))]
    [MapperIgnoreTarget(nameof(AssetManagerAssetPredecessorsEntity.Id))]
    [MapProperty(nameof(AssetManagerAsset.Properties), nameof(AssetManagerAssetPredecessorsEntity.AssetManagerAssetPredecessorProperties))]
    [MapProperty(nameof(AssetManagerAsset.IsActive), nameof(AssetManagerAssetPredecessorsEntity.IsActive), Use = nameof(ToBool))]
    [MapProperty(nameof(AssetManagerAsset.Id), nameof(AssetManagerAssetPredecessorsEntity.AssetId))]
    [return: NotNullIfNotNull("source")]
    public static partial AssetManagerAssetPredecessorsEntity? ToAssetManagerAssetPredecessorsEntity(this AssetManagerAsset? source);
    /// <summary>
    /// The predecessor's AssetId fills both Id and ReplaceId of the rebuilt asset, and Device is
    /// left unset because the predecessor row does not map one.
    /// </summary>
    [MapProperty(nameof(AssetManagerAssetPredecessorsEntity.AssetId), nameof(AssetManagerAsset.Id))]
    [MapProperty(nameof(AssetManagerAssetPredecessorsEntity.AssetId), nameof(AssetManagerAsset.ReplaceId))]
    [MapperIgnoreTarget(nameof(AssetManagerAsset.Device))]
    [MapProperty(nameof(AssetManagerAssetPredecessorsEntity.AssetManagerAssetPredecessorProperties), nameof(AssetManagerAsset.Properties))]
    [return: NotNullIfNotNull("source")]
    public static partial AssetManagerAsset? ToAssetManagerAsset(this AssetManagerAssetPredecessorsEntity? source);
    [return: NotNullIfNotNull("source")]
    public static partial AssetManagerAssetPredecessorPropertiesEntity? ToAssetManagerAssetPredecessorPropertiesEntity(AssetManagerAssetProperty? source);
    /// <summary>
    /// Id stays at its default, so a property rebuilt from a predecessor row carries no identifier
    /// of its own.
    /// </summary>
    [MapperIgnoreTarget(nameof(AssetManagerAssetProperty.Id))]
    [return: NotNullIfNotNull("source")]
    public static partial AssetManagerAssetProperty? ToAssetManagerAssetProperty(AssetManagerAssetPredecessorPropertiesEntity? source);
    /// <summary>
    /// Three collections are renamed: archived logs, archived properties and tags; the next method
    /// applies the same pairs in reverse.
    /// </summary>
    [MapProperty(nameof(AssetManagerArchivedAssetsEntity.AssetManagerArchivedAssetLogs), nameof(ArchivedAssetInfo.ArchivedAssetLogs))]
    [MapProperty(nameof(AssetManagerArchivedAssetsEntity.AssetManagerArchivedAssetProperties), nameof(ArchivedAssetInfo.ArchivedAssetProperties))]
    [MapProperty(nameof(AssetManagerArchivedAssetsEntity.AssetManagerArchivedAssetTags), nameof(ArchivedAssetInfo.Tags))]
    [return: NotNullIfNotNull("source")]
    public static partial ArchivedAssetInfo? ToArchivedAssetInfo(this AssetManagerArchivedAssetsEntity? source);
    [MapProperty(nameof(ArchivedAssetInfo.ArchivedAssetLogs), nameof(AssetManagerArchivedAssetsEntity.AssetManagerArchivedAssetLogs))]
    [MapProperty(nameof(ArchivedAssetInfo.ArchivedAssetProperties), nameof(AssetManagerArchivedAssetsEntity.AssetManagerArchivedAssetProperties))]
    [MapProperty(nameof(ArchivedAssetInfo.Tags), nameof(AssetManagerArchivedAssetsEntity.AssetManagerArchivedAssetTags))]
    // ReSharper disable once InconsistentNaming
    [return: NotNullIfNotNull("source")]
    public static partial AssetManagerArchivedAssetsEntity? ToAssetManagerArchivedAssetsEntity(ArchivedAssetInfo? source);
    /// <summary>
    /// Generated part of archiving a property; the row's own Id is left unset, and the wrapper
    /// below copies the type details.
    /// </summary>
    [MapperIgnoreTarget(nameof(AssetManagerArchivedAssetPropertiesEntity.Id))]
    [return: NotNullIfNotNull("source")]
    private static partial AssetManagerArchivedAssetPropertiesEntity? ToAssetManagerArchivedAssetPropertiesEntityCore(AssetManagerAssetPropertiesEntity? source);
    public static AssetManagerArchivedAssetPropertiesEntity? ToAssetManagerArchivedAssetPropertiesEntity(AssetManagerAssetPropertiesEntity? source)
    {
        if (source == null)
            return null;

        var archivedProperty = ToAssetManagerArchivedAssetPropertiesEntityCore(source);
        var sourceProperty = source?.Property;
        // Type details come from the linked Property definition; if it is missing, AssetTypeId,
        // Type and Order become 0, and Name and MetaData become null.
        archivedProperty.AssetTypeId = sourceProperty?.AssetTypeId ?? 0;
        archivedProperty.Name = sourceProperty?.Name;
        archivedProperty.Type = sourceProperty?.Type ?? 0;
        archivedProperty.Order = sourceProperty?.Order ?? 0;
        archivedProperty.MetaData = sourceProperty?.MetaData;
        
        return archivedProperty;
    }
    // ReSharper disable once InconsistentNaming
    [return: NotNullIfNotNull("source")]
    public static partial AssetManagerAssetPropertiesEntity? ToAssetManagerAssetPropertiesEntity(AssetManagerArchivedAssetPropertiesEntity? source);
    /// <summary>
    /// Value is paired explicitly with the same-named member; the reverse mapping below does the
    /// same.
    /// </summary>
    [MapProperty(nameof(ArchivedAssetProperties.Value), nameof(AssetManagerArchivedAssetPropertiesEntity.Value))]
    [return: NotNullIfNotNull("source")]
    public static partial ArchivedAssetProperties? ToArchivedAssetProperties(AssetManagerArchivedAssetPropertiesEntity? source);
    [MapProperty(nameof(ArchivedAssetProperties.Value), nameof(AssetManagerArchivedAssetPropertiesEntity.Value))]
    // ReSharper disable once InconsistentNaming
    [return: NotNullIfNotNull("source")]
    public static partial AssetManagerArchivedAssetPropertiesEntity? ToAssetManagerArchivedAssetPropertiesEntity(ArchivedAssetProperties? source);
    /// <summary>
    /// Archived log rows map by name alone, with no renamed or ignored members.
    /// </summary>
    [return: NotNullIfNotNull("source")]
    public static partial ArchivedAssetLogs? ToArchivedAssetLogs(AssetManagerArchivedAssetLogsEntity? source);
}
