/*
 * Converts between live asset entities, their archived copies, tag entities, small DTOs and
 * user-creation models, mostly through Mapperly-generated partial methods. Where a target member
 * can't be filled by a plain property copy, a private Core partial copies everything else with
 * that member ignored. A public wrapper then null-checks the source, calls the Core method and
 * sets the ignored or derived member itself. Archive and restore both skip the asset Id so each
 * table keeps its own key, and both rename the property and log collections between their live and
 * archived names.
 */
using Riok.Mapperly.Abstractions;
using global::System;
using global::System.Linq;
using global::TalleRex.EnterpriseServer.Base.AssetManager;
using global::TalleRex.EnterpriseServer.Base.Common.Extensions;
using global::TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using global::TalleRex.EnterpriseServer.Base.PendingActiveUserRequests;


namespace TalleRex.EnterpriseServer.Code.Mapper;

public static partial class EsMapper
{
    public static partial AssetManagerArchivedAssetLogsEntity? ToAssetManagerArchivedAssetLogsEntity(ArchivedAssetLogs? source);
    /// <summary>
    /// The entity's AssetManagerArchivedAssetTags collection is exposed as Tags on the DTO, and the
    /// mapping below reverses that rename.
    /// </summary>
    [MapProperty(nameof(AssetManagerArchivedAssetsEntity.AssetManagerArchivedAssetTags), nameof(ArchivedAssetShortInfo.Tags))]
    public static partial ArchivedAssetShortInfo? ToArchivedAssetShortInfo(this AssetManagerArchivedAssetsEntity? source);
    [MapProperty(nameof(ArchivedAssetShortInfo.Tags), nameof(AssetManagerArchivedAssetsEntity.AssetManagerArchivedAssetTags))]
    public static partial AssetManagerArchivedAssetsEntity? ToAssetManagerArchivedAssetsEntity(ArchivedAssetShortInfo? source);
    public static partial ArchivedAssetTags? ToArchivedAssetTags(AssetManagerArchivedAssetTagsEntity? source);
    public static partial AssetManagerArchivedAssetTagsEntity? ToAssetManagerArchivedAssetTagsEntity(ArchivedAssetTags? source);


    /// <summary>
    /// Because a null source returns early, the Core result is non-null. AssetTypeName is taken
    /// from the AssetType navigation, so it stays null when AssetType is null.
    /// </summary>
    public static AssetManagerArchivedAssetsEntity? ToAssetManagerArchivedAssetsEntity(this AssetManagerAssetsEntity? source)
    {
        if (source == null) return null;

        var result = ToAssetManagerArchivedAssetsEntityCore(source);
        result.AssetTypeName = source.AssetType?.Name;
        return result;
    }

    /// <summary>
    /// With Id ignored, the archive row doesn't take the live asset's key. AssetsLog and
    /// AssetManagerAssetProperties are renamed to the archived collection names.
    /// </summary>
    [MapperIgnoreTarget(nameof(AssetManagerArchivedAssetsEntity.Id))]
    [MapProperty(nameof(AssetManagerAssetsEntity.AssetsLog), nameof(AssetManagerArchivedAssetsEntity.AssetManagerArchivedAssetLogs))]
    [MapProperty(nameof(AssetManagerAssetsEntity.AssetManagerAssetProperties), nameof(AssetManagerArchivedAssetsEntity.AssetManagerArchivedAssetProperties))]
    private static partial AssetManagerArchivedAssetsEntity? ToAssetManagerArchivedAssetsEntityCore(AssetManagerAssetsEntity? source);
    
    /// <summary>
    /// Id is ignored, as in archiving, so the archive row's key is not reused for the live asset.
    /// Restoring moves the archived properties and logs back into the live collections.
    /// </summary>
    [MapperIgnoreTarget(nameof(AssetManagerAssetsEntity.Id))]
    [MapProperty(nameof(AssetManagerArchivedAssetsEntity.AssetManagerArchivedAssetProperties), nameof(AssetManagerAssetsEntity.AssetManagerAssetProperties))]
    [MapProperty(nameof(AssetManagerArchivedAssetsEntity.AssetManagerArchivedAssetLogs), nameof(AssetManagerAssetsEntity.AssetsLog))]
    public static partial AssetManagerAssetsEntity? ToAssetManagerAssetsEntity(AssetManagerArchivedAssetsEntity? source);

    /// <summary>
    /// UserId is ignored because the wrapper below sets it from a nullable source value. Id is
    /// ignored so the archived log row keeps its own key.
    /// </summary>
    [MapperIgnoreTarget(nameof(AssetManagerArchivedAssetLogsEntity.Id))]
    [MapperIgnoreTarget(nameof(AssetManagerArchivedAssetLogsEntity.UserId))]
    private static partial AssetManagerArchivedAssetLogsEntity? ToAssetManagerArchivedAssetLogsEntityCore(AssetsLogEntity? source);
    public static AssetManagerArchivedAssetLogsEntity? ToAssetManagerArchivedAssetLogsEntity(AssetsLogEntity? source)
    {
        if (source == null) return null;
        var result = ToAssetManagerArchivedAssetLogsEntityCore(source);
        // A null source UserId is stored as the target type's default value. Username is copied
        // from the User navigation and is null when User is null.
        result.UserId = source.UserId ?? default;
        result.Username = source.User?.Username;

        return result;
    }
    

    /// <summary>
    /// No target is ignored in this direction, unlike the archive direction of log mapping.
    /// </summary>
    public static partial AssetsLogEntity? ToAssetsLogEntity(AssetManagerArchivedAssetLogsEntity? source);

    /// <summary>
    /// TagTypeName becomes Name and TagType becomes Type on the archived tag.
    /// </summary>
    [MapProperty(nameof(TaggedItemsEntity.TagTypeName), nameof(AssetManagerArchivedAssetTagsEntity.Name))]
    [MapProperty(nameof(TaggedItemsEntity.TagType), nameof(AssetManagerArchivedAssetTagsEntity.Type))]
    public static partial AssetManagerArchivedAssetTagsEntity? ToAssetManagerArchivedAssetTagsEntity(this TaggedItemsEntity? source);

    /// <summary>
    /// Unlike asset restore, this mapping copies the archived tag's Id into ID, so the tagged item
    /// gets the archived row's key.
    /// </summary>
    [MapProperty(nameof(AssetManagerArchivedAssetTagsEntity.Id), nameof(TaggedItemsEntity.ID))]
    [MapProperty(nameof(AssetManagerArchivedAssetTagsEntity.Type), nameof(TaggedItemsEntity.TagType))]
    [MapProperty(nameof(AssetManagerArchivedAssetTagsEntity.Name), nameof(TaggedItemsEntity.TagTypeName))]
    public static partial TaggedItemsEntity? ToTaggedItemsEntity(AssetManagerArchivedAssetTagsEntity? source);

    public static partial AssetManagerTinyCategory? ToAssetManagerTinyCategory(AssetManagerCategoriesEntity? source);

    public static partial AssetManagerTinySection? ToAssetManagerTinySection(AssetManagerSectionsEntity? source);

    public static partial AssetManagerDeviceMapping? ToAssetManagerDeviceMapping(this AssetManagerDeviceMappingEntity? source);

    public static partial AssetManagerDeviceMappingEntity? ToAssetManagerDeviceMappingEntity(this AssetManagerDeviceMapping? source);

    public static partial AssetManagerDeviceMappingProperty? ToAssetManagerDeviceMappingProperty(AssetManagerDeviceMappingPropertyEntity? source);
    
    public static partial AssetManagerDeviceMappingPropertyEntity? ToAssetManagerDeviceMappingPropertyEntity(AssetManagerDeviceMappingProperty? source);

    public static partial AssetManagerTinyType? ToAssetManagerTinyType(AssetManagerAssetTypesEntity? source);

    /// <summary>
    /// TwoFactorProvider is skipped here and set as text by the wrapper. ActivationDate is renamed
    /// to ScheduledActivationDate.
    /// </summary>
    [MapperIgnoreTarget(nameof(CreateOrgUserModel.TwoFactorProvider))]
    [MapProperty(nameof(CreateActiveUserRequestData.ActivationDate), nameof(CreateOrgUserModel.ScheduledActivationDate))]
    private static partial CreateOrgUserModel? ToCreateOrgUserModelCore(CreateActiveUserRequestData? source);
    
    public static CreateOrgUserModel? ToCreateOrgUserModel(CreateActiveUserRequestData? source)
    {
        if (source == null) return null;

        var result = ToCreateOrgUserModelCore(source);
        // The target holds the provider as a string, so it stores the ToString() form of the
        // source value.
        result.TwoFactorProvider = source.TwoFactorProvider.ToString();
        
        return result;
    }

    public static partial TalleRex.EnterpriseServer.Base.Scheduling.Models.CreateUserTaskExecuteDataModel? ToCreateUserTaskExecuteDataModel(CreateOrgUserModel? source);

    /// <summary>
    /// Mapperly can use this user-defined method when a string source member maps to a DateTime
    /// target. Parsing is delegated to the ToDateTime string extension.
    /// </summary>
    private static DateTime ToDateTime(string source) => source.ToDateTime();
}
