/*
 * Declares collection-to-collection and enum-to-string conversions between data entities and the
 * asset manager, device and ticket types, as partial methods whose bodies Mapperly generates at
 * compile time. Each collection method maps its elements one by one. It copies members whose names
 * match and uses MapProperty to pair members whose names differ, mostly an entity Id with a longer
 * id name on the other side. Several entity types have a method for each direction, so nested
 * members such as Asset or AssetTypes can be mapped by another method of this class when the
 * element types fit. All methods are private, so they are reached only from code inside EsMapper.
 */
using System.Collections.Generic;
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Riok.Mapperly.Abstractions;

namespace TalleRex.EnterpriseServer.Code.Mapper;

public static partial class EsMapper
{
    /// <summary>
    /// nameof keeps only the last identifier, so the company code is given as a path of two names,
    /// Company then Code. The other attributes pass the plain strings "Status" and "PublicIpAddress"
    /// to Mapperly. They bind only because DeviceEntity has members with those names.
    /// </summary>
    [MapProperty(new[] { nameof(MachineEntity.Company), nameof(MachineEntity.Company.Code) }, nameof(DeviceInfo.Company))]
    [MapProperty(nameof(MachineEntity.Status), nameof(DeviceInfo.Online))]
    [MapProperty(nameof(MachineEntity.PublicIpAddress), nameof(DeviceInfo.RemoteIpAddress))]
    private static partial DeviceInfo[] MapToDeviceInfoArray(ICollection<DeviceEntity> source);

    /// <summary>
    /// Renames the entity Id to AssetTypePropertiesId, and every other member is copied by matching
    /// name. For example, an entity with Id 5 gives a property whose AssetTypePropertiesId is 5.
    /// </summary>
    [MapProperty(nameof(AssetManagerAssetTypePropertiesEntity.Id), nameof(AssetManagerAssetTypeProperty.AssetTypePropertiesId))]
    private static partial List<AssetManagerAssetTypeProperty> MapToListOfAssetManagerAssetTypeProperty(ICollection<AssetManagerAssetTypePropertiesEntity> source);
    /// <summary>
    /// Runs the other way with no MapProperty, so only same-named members are copied and
    /// AssetTypePropertiesId is not renamed back to Id here.
    /// </summary>
    private static partial List<AssetManagerAssetTypePropertiesEntity> MapToListOfAssetManagerAssetTypePropertiesEntity(IReadOnlyCollection<AssetManagerAssetTypeProperty> source);
    
    /// <summary>
    /// Turns each asset type entity into a tiny type whose AssetTypeId takes the entity Id.
    /// </summary>
    [MapProperty(nameof(AssetManagerAssetTypesEntity.Id), nameof(AssetManagerTinyType.AssetTypeId))]
    private static partial List<AssetManagerTinyType> MapToListOfAssetManagerTinyType(ICollection<AssetManagerAssetTypesEntity> source);
    
    
    /// <summary>
    /// Besides renaming Id to CategoryId, names AssetTypes explicitly so the nested collection of
    /// each category is converted too. Mapperly can use a mapping of this class, such as the tiny
    /// type list mapping, for it when the element types match.
    /// </summary>
    [MapProperty(nameof(AssetManagerCategoriesEntity.Id), nameof(AssetManagerTinyCategory.CategoryId))]
    [MapProperty(nameof(AssetManagerCategoriesEntity.AssetTypes), nameof(AssetManagerTinyCategory.AssetTypes))]
    private static partial List<AssetManagerTinyCategory> MapToListOfAssetManagerTinyCategory(ICollection<AssetManagerCategoriesEntity> source);
    
    /// <summary>
    /// Applies the same Id renaming to device mapping properties, here to DeviceMappingPropertyId.
    /// </summary>
    [MapProperty(nameof(AssetManagerDeviceMappingPropertyEntity.Id), nameof(AssetManagerDeviceMappingProperty.DeviceMappingPropertyId))]
    private static partial List<AssetManagerDeviceMappingProperty> MapToListOfAssetManagerDeviceMappingProperty(ICollection<AssetManagerDeviceMappingPropertyEntity> source);
    /// <summary>
    /// Has no MapProperty, so only members with equal names reach the entity.
    /// </summary>
    private static partial List<AssetManagerDeviceMappingPropertyEntity> MapToListOfAssetManagerDeviceMappingPropertyEntity(IReadOnlyCollection<AssetManagerDeviceMappingProperty> source);

    /// <summary>
    /// Renames Id to ArchiveAssetLogId and maps the nested Asset member through whatever mapping
    /// fits its type.
    /// </summary>
    [MapProperty(nameof(AssetManagerArchivedAssetLogsEntity.Id), nameof(ArchivedAssetLogs.ArchiveAssetLogId))]
    [MapProperty(nameof(AssetManagerArchivedAssetLogsEntity.Asset), nameof(ArchivedAssetLogs.Asset))]
    private static partial List<ArchivedAssetLogs> MapToListOfArchivedAssetLogs(ICollection<AssetManagerArchivedAssetLogsEntity> source);
    private static partial List<AssetManagerArchivedAssetLogsEntity> MapToListOfAssetManagerArchivedAssetLogsEntity(IReadOnlyCollection<ArchivedAssetLogs> source);
    
    /// <summary>
    /// nameof yields only the final member name, so these attributes hand Mapperly the strings
    /// "Id", "ArchiveAssetLogId" and "Asset". Mapperly resolves them against this method's own
    /// source and target types, AssetsLogEntity and AssetManagerArchivedAssetLogsEntity, not
    /// against the types written in the attributes.
    /// </summary>
    [MapProperty(nameof(AssetManagerArchivedAssetLogsEntity.Id), nameof(ArchivedAssetLogs.ArchiveAssetLogId))]
    [MapProperty(nameof(AssetManagerArchivedAssetLogsEntity.Asset), nameof(ArchivedAssetLogs.Asset))]
    private static partial List<AssetManagerArchivedAssetLogsEntity> MapToListOfAssetManagerArchivedAssetLogsEntity1(ICollection<AssetsLogEntity> source);
    
    /// <summary>
    /// Returns an array rather than a list, and the Id becomes ArchiveAssetTagId.
    /// </summary>
    [MapProperty(nameof(AssetManagerArchivedAssetTagsEntity.Id), nameof(ArchivedAssetTags.ArchiveAssetTagId))]
    [MapProperty(nameof(AssetManagerArchivedAssetTagsEntity.Asset), nameof(ArchivedAssetTags.Asset))]
    private static partial ArchivedAssetTags[] MapToArchivedAssetTagsArray(ICollection<AssetManagerArchivedAssetTagsEntity> source);
    private static partial List<AssetManagerArchivedAssetTagsEntity> MapToListOfAssetManagerArchivedAssetTagsEntity(IReadOnlyCollection<ArchivedAssetTags> source);

    /// <summary>
    /// Archived properties follow the log and tag pattern, with Id going to ArchiveAssetPropertyId.
    /// </summary>
    [MapProperty(nameof(AssetManagerArchivedAssetPropertiesEntity.Id), nameof(ArchivedAssetProperties.ArchiveAssetPropertyId))]
    [MapProperty(nameof(AssetManagerArchivedAssetPropertiesEntity.Asset), nameof(ArchivedAssetProperties.Asset))]
    private static partial List<ArchivedAssetProperties> MapToListOfArchivedAssetProperties(ICollection<AssetManagerArchivedAssetPropertiesEntity> source);
    private static partial List<AssetManagerArchivedAssetPropertiesEntity> MapToListOfAssetManagerArchivedAssetPropertiesEntity(IReadOnlyCollection<ArchivedAssetProperties> source);
    
    /// <summary>
    /// Builds archived property entities from AssetManagerAssetPropertiesEntity items. As with the
    /// log mapping above, the attribute strings are matched against these two entity types.
    /// </summary>
    [MapProperty(nameof(AssetManagerArchivedAssetPropertiesEntity.Id), nameof(ArchivedAssetProperties.ArchiveAssetPropertyId))]
    [MapProperty(nameof(AssetManagerArchivedAssetPropertiesEntity.Asset), nameof(ArchivedAssetProperties.Asset))]
    private static partial List<AssetManagerArchivedAssetPropertiesEntity> MapToListOfAssetManagerArchivedAssetPropertiesEntity1(ICollection<AssetManagerAssetPropertiesEntity> source);

    /// <summary>
    /// Renames Id to AssetPropertyId and maps the nested Asset by type.
    /// </summary>
    [MapProperty(nameof(AssetManagerAssetPropertiesEntity.Id), nameof(AssetManagerAssetProperty.AssetPropertyId))]
    [MapProperty(nameof(AssetManagerAssetPropertiesEntity.Asset), nameof(AssetManagerAssetProperty.Asset))]
    private static partial List<AssetManagerAssetProperty> MapToListOfAssetManagerAssetProperty(ICollection<AssetManagerAssetPropertiesEntity> source);
    
    /// <summary>
    /// Converts archived property entities back to AssetManagerAssetPropertiesEntity with no
    /// renames, so only members with equal names carry over.
    /// </summary>
    private static partial List<AssetManagerAssetPropertiesEntity> MapToListOfAssetManagerAssetPropertiesEntity1(ICollection<AssetManagerArchivedAssetPropertiesEntity> source);
    
    /// <summary>
    /// Returns an array, and Id maps to AssetPredecessorPropertiesId.
    /// </summary>
    [MapProperty(nameof(AssetManagerAssetPredecessorPropertiesEntity.Id), nameof(AssetManagerAssetPredecessorProperty.AssetPredecessorPropertiesId))]
    [MapProperty(nameof(AssetManagerAssetPredecessorPropertiesEntity.Asset), nameof(AssetManagerAssetPredecessorProperty.Asset))]
    private static partial AssetManagerAssetPredecessorProperty[] MapToAssetManagerAssetPredecessorPropertyArray(ICollection<AssetManagerAssetPredecessorPropertiesEntity> source);
    private static partial List<AssetManagerAssetPredecessorPropertiesEntity> MapToListOfAssetManagerAssetPredecessorPropertiesEntity(IReadOnlyCollection<AssetManagerAssetProperty> source);
    
    /// <summary>
    /// A second mapping into a list of AssetManagerAssetProperty, this time from predecessor
    /// property entities, with Id going to AssetPropertyId. The 1 suffix keeps it apart from
    /// MapToListOfAssetManagerAssetProperty, which takes AssetManagerAssetPropertiesEntity.
    /// </summary>
    [MapProperty(nameof(AssetManagerAssetPredecessorPropertiesEntity.Id), nameof(AssetManagerAssetProperty.AssetPropertyId))]
    [MapProperty(nameof(AssetManagerAssetPredecessorPropertiesEntity.Asset), nameof(AssetManagerAssetProperty.Asset))]
    private static partial List<AssetManagerAssetProperty> MapToListOfAssetManagerAssetProperty1(ICollection<AssetManagerAssetPredecessorPropertiesEntity> source);

    /// <summary>
    /// Copies archived log entities into AssetsLogEntity items by matching names only.
    /// </summary>
    private static partial List<AssetsLogEntity> MapToListOfAssetsLogEntity(ICollection<AssetManagerArchivedAssetLogsEntity> source);

    /// <summary>
    /// Each of these fourteen methods turns one ticket, note, task or time entry enum value into
    /// text, with the body generated by Mapperly. The numbered suffixes give methods that all
    /// return string their own names.
    /// </summary>
    private static partial string MapToString(TicketRecordType source);
    private static partial string MapToString1(TicketSeverity source);
    private static partial string MapToString2(TicketImpact source);
    private static partial string MapToString3(TicketKnowledgeBaseLinkType source);
    private static partial string MapToString4(TicketBillTime source);
    private static partial string MapToString5(TicketBillExpenses source);
    private static partial string MapToString6(TicketBillProducts source);
    private static partial string MapToString7(TicketPredecessorType source);
    private static partial string MapToString8(TicketBillingMethod source);
    private static partial string MapToString9(TicketSubBillingMethod source);
    private static partial string MapToString10(ServiceTicketNoteNoteType source);
    private static partial string MapToString11(ServiceTaskChildScheduleAction source);
    private static partial string MapToString12(TimeEntryChargeToType source);
    private static partial string MapToString13(TimeEntryBillableOption source);
    
}
