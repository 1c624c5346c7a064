using Microsoft.AspNetCore.Mvc.Filters;
using System;
using System.Collections.Generic;
using System.Reflection;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Data;

// ReSharper disable once CheckNamespace

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes;

/// <summary>
/// Shared helpers for checks that read a linked item's id and type from attributed action
/// parameters.
/// </summary>
public abstract class LinkedItemAccessBase
{
    /// <summary>
    /// Maps each linked item type to the peer permission it needs; both network types share one
    /// permission, and any type missing here is rejected.
    /// </summary>
    private static readonly Dictionary<LinkedItemType, PeerPerm> LinkedItemTypeToPeerPerm = new()
    {
        [LinkedItemType.AssetManagerAsset] = PeerPerm.DocAssets,
        [LinkedItemType.Note] = PeerPerm.DocNotes,
        [LinkedItemType.Password] = PeerPerm.DocPasswords,
        [LinkedItemType.LicensingModuleAsset] = PeerPerm.DocLicenses,
        [LinkedItemType.NetworkDevice] = PeerPerm.DocNetwork,
        [LinkedItemType.NetworkDiagram] = PeerPerm.DocNetwork,
        [LinkedItemType.BackupItem] = PeerPerm.DocBackups
    };

    /// <summary>
    /// Returns the owning user and privacy flag of the linked item with this type and id.
    /// </summary>
    protected abstract (int UserId, bool IsPrivate) FetchUserIdAndIsPrivate(Defer<IDbContextFactory> dbContextFactory, LinkedItemType linkedItemType, int linkedItemId);

    /// <summary>
    /// Retrieves the required permission type for the specified linked item type and method information.
    /// </summary>
    /// <param name="linkedItemType">The type of the linked item for which the permission is required.</param>
    /// <param name="methodInfo">The method information associated with the operation requiring permission validation.</param>
    /// <returns>The required permission type of type <see cref="PeerPerm"/> for the specified linked item type.</returns>
    /// <exception cref="ArgumentException">Thrown when the specified linked item type is not supported.</exception>
    protected static PeerPerm GetRequiredPermType(LinkedItemType linkedItemType, MethodInfo methodInfo)
    {
        // Unsupported types throw rather than deny, surfacing a wrongly wired action instead of a
        // silent refusal.
        if (!LinkedItemTypeToPeerPerm.TryGetValue(linkedItemType, out var requiredPerm))
            throw new ArgumentException($"Linked item type '{linkedItemType}' is not supported.", methodInfo.Name);

        return requiredPerm;
    }

    /// <summary>
    /// Fetches the parameters for a specific method annotated with linked item type and ID attributes.
    /// </summary>
    /// <param name="context">The context containing action arguments for the method execution.</param>
    /// <param name="methodInfo">The method metadata for the executed action, containing parameter information and attributes.</param>
    /// <returns>
    /// A tuple containing the linked item ID (int) and the linked item type (<see cref="LinkedItemType"/>).
    /// </returns>
    /// <exception cref="ArgumentException">
    /// Thrown when a required method parameter is missing or not provided.
    /// </exception>
    /// <exception cref="InvalidOperationException">
    /// Thrown when expected attributes are not found on the method's parameters.
    /// </exception>
    protected static (int LinkedItemId, LinkedItemType LinkedItemType) FetchLinkedItemParameters(ActionExecutingContext context, MethodInfo methodInfo)
    {
        // Nullable locals let a missing value be told apart from an item id or type of 0.
        int? linkedItemId = null;
        LinkedItemType? linkedItemType = null;
        var hasLinkedItemIdAttribute = false;
        var hasLinkedItemTypeAttribute = false;

        foreach (var param in methodInfo.GetParameters())
        {
            // Only parameters carrying a helper attribute are considered; unattributed ones are
            // skipped.
            var attribute = param.GetCustomAttribute(typeof(AttributeValueHelperBase));

            if (attribute == null || param.Name == null)
                continue;

            switch (attribute)
            {
                case LinkedItemIdHelperAttribute:
                    hasLinkedItemIdAttribute = true;

                    // The cast throws if the bound argument is not an int or null, and the indexer
                    // throws if the argument is absent from ActionArguments.
                    linkedItemId = (int?)context.ActionArguments[param.Name];

                    if (!linkedItemId.HasValue)
                        throw new ArgumentException($"Parameter '{param.Name}' is required but not provided in method '{methodInfo.Name}'.", param.Name);
                    break;

                case LinkedItemTypeHelperAttribute:
                    hasLinkedItemTypeAttribute = true;

                    var typeValue = context.ActionArguments[param.Name];
                    if (typeValue == null)
                        throw new ArgumentException($"Parameter '{param.Name}' is required but not provided in method '{methodInfo.Name}'.", param.Name);

                    // Accepts the type either as a raw int or as the enum, since actions declare
                    // it both ways; the int is cast without checking it is a defined member.
                    if (typeValue is int intValue)
                    {
                        linkedItemType = (LinkedItemType?)intValue;
                    }
                    else if (typeValue is LinkedItemType enumValue)
                    {
                        linkedItemType = enumValue;
                    }
                    else
                    {
                        throw new ArgumentException($"Parameter '{param.Name}' must be of type int or LinkedItemType in method '{methodInfo.Name}'.", param.Name);
                    }

                    break;
            }
        }

        // Both attributes are required; a method missing either is a wiring fault and throws.
        if (!hasLinkedItemIdAttribute)
            throw new InvalidOperationException($"Expected attribute '{nameof(LinkedItemIdHelperAttribute)}' not found in method '{methodInfo.Name}'.");
        if (!hasLinkedItemTypeAttribute)
            throw new InvalidOperationException($"Expected attribute '{nameof(LinkedItemTypeHelperAttribute)}' not found in method '{methodInfo.Name}'.");

        // Safe to unwrap: each flag is set only after its value was stored or an exception thrown.
        return (linkedItemId!.Value, linkedItemType!.Value);
    }

    /// <summary>
    /// Returns the first parameter marked with the user-id attribute; a null value there throws
    /// rather than falling through to later parameters.
    /// </summary>
    protected static int FetchUserIdParameter(ActionExecutingContext context, MethodInfo methodInfo)
    {
        foreach (var param in methodInfo.GetParameters())
        {
            var attribute = param.GetCustomAttribute(typeof(UserIdHelperAttribute));

            if (attribute == null || param.Name == null)
                continue;

            var userId = (int?)context.ActionArguments[param.Name];
            if (userId.HasValue)
            {
                return userId.Value;
            }

            throw new ArgumentException($"Parameter '{param.Name}' is required but not provided in method '{methodInfo.Name}'.", param.Name);
        }

        throw new InvalidOperationException($"Expected attribute '{nameof(UserIdHelperAttribute)}' not found in method '{methodInfo.Name}'.");
    }

    /// <summary>
    /// Permissions must match exactly by default; subclasses may override to allow broader ones.
    /// </summary>
    protected virtual bool ValidatePermission(PeerPerm peerPerm, PeerPerm requiredPerm)
    {
        return peerPerm == requiredPerm;
    }
}
