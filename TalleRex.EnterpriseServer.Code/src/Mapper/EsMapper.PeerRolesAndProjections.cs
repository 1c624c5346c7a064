/*
 * Converts between persistence entities and peer-role, asset, device and scheduling-group models,
 * with Mapperly generating the bodies of the partial methods declared here. The IQueryable
 * projections become query expressions, so their mapping runs in the query provider rather than in
 * memory. For scheduling groups, a generated core method copies the plain columns. A public
 * wrapper then fills in what the core ignores: the enum type, comma-separated id lists, serialized
 * member and task data, priorities and lunch times. Callers should use the public wrappers,
 * because the cores leave those fields unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.SchedulingGroups;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Riok.Mapperly.Abstractions;

namespace TalleRex.EnterpriseServer.Code.Mapper;

public static partial class EsMapper
{
    public static partial PeerRoleTiny ToPeerRoleTiny(PeerRole? source);

    public static partial PeerRoleModulesEntity ToPeerRoleModulesEntity(PeerRoleModule? source);

    public static partial PeerRoleModule? ToPeerRoleModule(PeerRoleModulesEntity? source);

    /// <summary>
    /// The projection leaves out Deleted, Created, Cin7CategoryId and TicketToEmailSectionItems,
    /// and AssetManagerCategories is mapped onto Categories.
    /// </summary>
    [MapperIgnoreSource(nameof(AssetManagerSectionsEntity.Deleted))]
    [MapperIgnoreSource(nameof(AssetManagerSectionsEntity.Cin7CategoryId))]
    [MapperIgnoreSource(nameof(AssetManagerSectionsEntity.Created))]
    [MapProperty(nameof(AssetManagerSectionsEntity.AssetManagerCategories),
        nameof(AssetManagerTinySection.Categories))]
    [MapperIgnoreSource(nameof(AssetManagerSectionsEntity.TicketToEmailSectionItems))]
    public static partial IQueryable<AssetManagerTinySection> ProjectToAssetManagerTinySection(
        this IQueryable<AssetManagerSectionsEntity> query);

    /// <summary>
    /// Comment and UserName are not copied from same-named columns; each is produced by the helper
    /// method named in Use, which receives the whole source row.
    /// </summary>
    [MapPropertyFromSource(nameof(AssetsLog.Comment),
        Use = nameof(GetUserAndComment))]
    [MapPropertyFromSource(nameof(AssetsLog.UserName),
        Use = nameof(GetUserStringName))]
    public static partial IQueryable<AssetsLog> ProjectToAssetsLog(
        this IQueryable<AssetsLogEntity> query);

    public static partial IQueryable<DeviceLocalGroup> ProjectToDeviceLocalGroup(
        this IQueryable<DeviceLocalGroupEntity>? query);

    public static partial IQueryable<DeviceLocalUser> ProjectToDeviceLocalUser(
        this IQueryable<DeviceLocalUserEntity>? query);

    /// <summary>
    /// Type is excluded from the generated mapping because the public wrapper below assigns it with
    /// an explicit cast.
    /// </summary>
    [MapProperty(nameof(SchedulingGroupsEntity.SchedulingGroupId), nameof(SchedulingGroupLite.SchedulingGroupId))]
    [MapperIgnoreSource(nameof(SchedulingGroupsEntity.Type))]
    private static partial SchedulingGroupLite? ToSchedulingGroupLiteCore(SchedulingGroupsEntity? source);

    public static SchedulingGroupLite? ToSchedulingGroupLite(
        SchedulingGroupsEntity? source)
    {
        // A null entity returns null before the core mapping is called.
        if (source is null) return null;

        var result = ToSchedulingGroupLiteCore(source);
        // Sets the field the core skips by casting the entity's Type to
        // SchedulingGroupSettingsType.
        result.Type = (SchedulingGroupSettingsType)source.Type;
        return result;
    }


    /// <summary>
    /// Every target ignored below is assigned in ToSchedulingGroupExt after this core runs. An
    /// ignore added here without a matching assignment there leaves that property at its default.
    /// </summary>
    [MapProperty(nameof(SchedulingGroupsEntity.SchedulingGroupId), nameof(SchedulingGroupExt.SchedulingGroupId))]
    // The mapping will be in the outer mapping extended with the statement below.
    [MapperIgnoreSource(nameof(SchedulingGroupsEntity.Type))]
    // The mapping will be in the outer mapping extended with the statement below.
    [MapperIgnoreTarget(nameof(SchedulingGroupExt.ConnectWiseBoardsIds))]
    [MapperIgnoreTarget(nameof(SchedulingGroupExt.NotificationPeerIds))]
    [MapperIgnoreTarget(nameof(SchedulingGroupExt.RestrictedConnectWiseBoardsIds))]
    [MapperIgnoreTarget(nameof(SchedulingGroupExt.SchedulingGroupMembers))]
    [MapperIgnoreTarget(nameof(SchedulingGroupExt.GroupTasks))]
    [MapperIgnoreTarget(nameof(SchedulingGroupExt.TestModeActions))]
    [MapperIgnoreTarget(nameof(SchedulingGroupExt.SchedulingPriorities))]
    [MapperIgnoreTarget(nameof(SchedulingGroupExt.ImmediateWorkPriorities))]
    [MapperIgnoreTarget(nameof(SchedulingGroupExt.LunchRangeStartTime))]
    [MapperIgnoreTarget(nameof(SchedulingGroupExt.LunchRangeEndTime))]
    private static partial SchedulingGroupExt? ToSchedulingGroupExtCore(SchedulingGroupsEntity? source);
    
    public static SchedulingGroupExt? ToSchedulingGroupExt(SchedulingGroupsEntity? source)
    {
        if (source is null) return null;

        var result = ToSchedulingGroupExtCore(source);

        result.Type = (SchedulingGroupSettingsType)source.Type;
        // Id lists stored as comma-separated text are parsed into int lists by ParseCsvToIntList.
        result.ConnectWiseBoardsIds = ParseCsvToIntList(source.ConnectWiseBoardIds);
        result.NotificationPeerIds = ParseCsvToIntList(source.NotificationPeerIds);
        result.RestrictedConnectWiseBoardsIds = ParseCsvToIntList(source.RestrictedConnectWiseBoardsIds);
        // ConnectWiseMembersData and GroupTasks hold serialized text that DeserializeOrDefault
        // turns into typed lists.
        result.SchedulingGroupMembers =
            DeserializeOrDefault<List<SchedulingGroupMember>>(source.ConnectWiseMembersData);
        result.GroupTasks = DeserializeOrDefault<List<GroupTask>>(source.GroupTasks);
        result.TestModeActions = ParseCsvToStringList(source.TestModeActions);
        // Priorities are parsed the same way, then each int is cast to TicketPriority and
        // collected into an array.
        result.SchedulingPriorities = ParseCsvToIntList(source.SchedulingPriorities)
            .Cast<TicketPriority>()
            .ToArray();
        result.ImmediateWorkPriorities = ParseCsvToIntList(source.ImmediateWorkPriorities)
            .Cast<TicketPriority>()
            .ToArray();
        // The stored value is a time of day that is added to today's date at midnight, so 12:30
        // becomes today at 12:30. The date part depends on the day mapping runs, and a null column
        // stays null.
        result.LunchRangeStartTime = source.LunchRangeStartTime is null
            ? null
            : DateTime.Today.Add(source.LunchRangeStartTime.Value);
        result.LunchRangeEndTime = source.LunchRangeEndTime is null
            ? null
            : DateTime.Today.Add(source.LunchRangeEndTime.Value);

        return result;
    }
}
