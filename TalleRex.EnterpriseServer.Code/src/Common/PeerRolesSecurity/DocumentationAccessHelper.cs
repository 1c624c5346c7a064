/*
 * Answers ownership and privacy questions about documentation items and guards tag writes against
 * items that belong to other users. GetOwnerAndPrivacy reads the owner id and privacy flag of a
 * linked item, using 0 as the owner when the row is missing. The access checks pass it as a
 * callback to SecurityContext.CheckAccessToUserDoc. ValidateTagWrite compares the user id first
 * with the owner resolved for the tag, through GetTagOwner, ResolveOwnerByItemId or IsRealPeer,
 * and then with the owner of the linked item. Every lookup opens its own EnterpriseServerContext
 * from the deferred factory and disposes it before returning, so none of the methods share
 * database state.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using System;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity
{
    public static class DocumentationAccessHelper
    {
        /// <summary>
        /// Returns (0, false) when no row has the id, so callers read owner 0 as "not found".
        /// GalleryAudioOrVideo is looked up in the GalleryAlbum set, while GalleryAlbum itself and
        /// any unlisted type throw NotSupportedException. Its parameter list matches the callback
        /// shape CheckAccessToUserDoc takes, which lets it be passed as a method group.
        /// </summary>
        public static (int UserId, bool IsPrivate) GetOwnerAndPrivacy(Defer<IDbContextFactory> dbContextFactory, LinkedItemType linkedItemType, int linkedItemId)
        {
            // Reading the Value of the deferred factory creates the factory on first use. The
            // using block disposes the context even when a branch throws.
            using (EnterpriseServerContext db = dbContextFactory.Value.Create())
            {
                // Each branch projects only the two columns it needs before FirstOrDefault. The
                // property pattern "is { } x" picks the tuple when a row exists and the fallback
                // when the query returns null.
                return linkedItemType switch
                {
                    LinkedItemType.Document => db.Documents
                        .Where(d => d.Id == linkedItemId)
                        .Select(d => new { d.UserId, d.IsPrivate })
                        .FirstOrDefault() is { } document
                        ? (document.UserId, document.IsPrivate) : (0, false),

                    LinkedItemType.AssetManagerItem => db.AssetManagerAssets
                        .Where(a => a.Id == linkedItemId)
                        .Select(a => new { a.UserId, a.IsPrivate })
                        .FirstOrDefault() is { } asset
                        ? (asset.UserId, asset.IsPrivate) : (0, false),

                    LinkedItemType.Note => db.Notes
                        .Where(n => n.ID == linkedItemId)
                        .Select(n => new { n.UserId, n.IsPrivate })
                        .FirstOrDefault() is { } note
                        ? (note.UserId, note.IsPrivate) : (0, false),

                    LinkedItemType.Password => db.Passwords
                        .Where(p => p.ID == linkedItemId)
                        .Select(p => new { p.UserId, p.IsPrivate })
                        .FirstOrDefault() is { } password
                        ? (password.UserId, password.IsPrivate) : (0, false),

                    LinkedItemType.Certificate => db.Certificates
                        .Where(c => c.ID == linkedItemId)
                        .Select(c => new { c.UserId, c.IsPrivate })
                        .FirstOrDefault() is { } certificate
                        ? (certificate.UserId, certificate.IsPrivate) : (0, false),

                    LinkedItemType.GalleryAudioOrVideo => db.GalleryAlbum
                        .Where(g => g.Id == linkedItemId)
                        .Select(g => new { g.UserId, g.IsPrivate })
                        .FirstOrDefault() is { } album
                        ? (album.UserId, album.IsPrivate) : (0, false),

                    LinkedItemType.GalleryAlbum => throw new NotSupportedException($"Linked item type '{linkedItemType}' is not supported."),

                    _ => throw new NotSupportedException($"Linked item type '{linkedItemType}' is not supported.")
                };
            }
        }

        public static bool HasAccess(SecurityContext securityContext, LinkedItemType linkedItemType, int linkedItemId)
        {
            // GetOwnerAndPrivacy is handed over as a delegate, so the owner lookup happens only if
            // and when the security context invokes it.
            return securityContext.CheckAccessToUserDoc(linkedItemType, linkedItemId, GetOwnerAndPrivacy);
        }

        public static void EnsureAccess(SecurityContext securityContext, LinkedItemType linkedItemType, int linkedItemId)
        {
            // The message is the same whether the item is missing or access is denied, so the
            // caller cannot tell the two apart.
            if (!HasAccess(securityContext, linkedItemType, linkedItemId))
                throw new Exception($"{Enum.GetName(linkedItemType)} with id {linkedItemId} is not found, or you do not have access to it!");
        }

        /// <summary>
        /// Bool-returning variant of the documentation access rule used by the GUI.
        /// Returns false when the parent item does not exist (owner is 0), so GUI callers
        /// show "not found" rather than a 500 error.
        /// </summary>
        public static bool HasAccessToExistingItem(SecurityContext securityContext, LinkedItemType linkedItemType, int linkedItemId)
        {
            // Set from inside the callback and read both after the call and in the exception
            // filter. The filter runs before the stack unwinds, so it sees the value the lambda
            // last wrote.
            var found = false;
            try
            {
                // The wrapper records whether the item exists and still returns the same tuple, so
                // the access rule sees exactly what HasAccess would give it.
                var hasAccess = securityContext.CheckAccessToUserDoc(linkedItemType, linkedItemId,
                    (Defer<IDbContextFactory> factory, LinkedItemType type, int id) =>
                    {
                        var ownerAndPrivacy = GetOwnerAndPrivacy(factory, type, id);
                        // Owner 0 is the missing-row marker from GetOwnerAndPrivacy. For example,
                        // a note id with no row gives (0, false) and leaves found false.
                        found = ownerAndPrivacy.UserId != 0;
                        return ownerAndPrivacy;
                    });
                // If the callback is never invoked, found stays false and the method returns false
                // whatever hasAccess says.
                return found && hasAccess;
            }
            catch (Exception) when (found)
            {
                // An exception is swallowed only after the item was seen to exist. Errors raised
                // before that, such as NotSupportedException for GalleryAlbum, propagate to the
                // caller.
                return false;
            }
        }

        /// <summary>
        /// Throwing variant of the documentation access rule used by the GUI.
        /// </summary>
        public static void EnsureAccessToExistingItem(SecurityContext securityContext, LinkedItemType linkedItemType, int linkedItemId)
        {
            // Unlike EnsureAccess, this throws when the item does not exist even if the access
            // rule alone would have passed.
            if (!HasAccessToExistingItem(securityContext, linkedItemType, linkedItemId))
                throw new Exception($"{Enum.GetName(linkedItemType)} with id {linkedItemId} is not found, or you do not have access to it!");
        }

        /// <summary>
        /// Resolves the owner of a tag by its TagTypeId.
        /// Tag types without a parent item (such as task tags and accounting rates)
        /// are not resolvable here.
        /// </summary>
        private static int? GetTagOwner(Defer<IDbContextFactory> dbContextFactory, Base.Documentation.Tags.TagType tagType, int tagTypeId)
        {
            // The return type is int?, and null means that no owner could be resolved. A
            // direct-table case with no matching row returns 0 instead, because the projected
            // UserId column is a non-nullable int.
            using (EnterpriseServerContext db = dbContextFactory.Value.Create())
            {
                switch (tagType)
                {
                    case Base.Documentation.Tags.TagType.Note:
                        return db.Notes.Where(n => n.ID == tagTypeId).Select(n => n.UserId).FirstOrDefault();

                    case Base.Documentation.Tags.TagType.Password:
                        return db.Passwords.Where(p => p.ID == tagTypeId).Select(p => p.UserId).FirstOrDefault();

                    case Base.Documentation.Tags.TagType.Asset:
                        return db.AssetManagerAssets.Where(a => a.Id == tagTypeId).Select(a => a.UserId).FirstOrDefault();

                    case Base.Documentation.Tags.TagType.Document:
                        return db.Documents.Where(d => d.Id == tagTypeId).Select(d => d.UserId).FirstOrDefault();

                    case Base.Documentation.Tags.TagType.Location:
                    {
                        // Casting ItemId to int? makes FirstOrDefault yield null for a missing
                        // location, so it is not confused with item id 0.
                        var itemId = db.OrganizationLocations
                            .Where(l => l.Id == tagTypeId)
                            .Select(l => (int?)l.ItemId)
                            .FirstOrDefault();
                        // The location's chain item is resolved to the user of its service
                        // package. A missing location or package gives null.
                        return itemId is null ? null : ResolveOwnerByItemId(db, itemId.Value);
                    }

                    case Base.Documentation.Tags.TagType.HardwareInformation:
                    {
                        // ItemID is already nullable here, so a missing device and a device with
                        // no item both produce null.
                        var itemId = db.Device
                            .Where(d => d.ID == tagTypeId)
                            .Select(d => d.ItemID)
                            .FirstOrDefault();
                        return itemId is null ? null : ResolveOwnerByItemId(db, itemId.Value);
                    }

                    case Base.Documentation.Tags.TagType.PurchasedServices:
                    {
                        // Exchange accounts are matched on AccountID, and the account's ItemID
                        // leads to the owning package.
                        var itemId = db.ExchangeAccounts
                            .Where(e => e.AccountID == tagTypeId)
                            .Select(e => (int?)e.ItemID)
                            .FirstOrDefault();
                        return itemId is null ? null : ResolveOwnerByItemId(db, itemId.Value);
                    }

                    // These tag types have no parent item to read an owner from.
                    case Base.Documentation.Tags.TagType.AccountingRate:
                    case Base.Documentation.Tags.TagType.Task:
                        throw new NotSupportedException($"Tag type '{tagType}' does not have a resolvable owner.");

                    default:
                        throw new NotSupportedException($"Tag type '{tagType}' does not have a resolvable owner.");
                }
            }
        }

        /// <summary>
        /// Resolves the owner of a chain item via its service package's user.
        /// </summary>
        private static int? ResolveOwnerByItemId(EnterpriseServerContext db, int itemId)
        {
            // The result is null when no service item has this id or when the item has no package.
            // Otherwise it is the package's UserID.
            return db.ServiceItems
                .Where(si => si.ItemID == itemId)
                .Select(si => si.Package != null ? (int?)si.Package.UserID : null)
                .FirstOrDefault();
        }

        /// <summary>
        /// True when <paramref name="candidateUserId" /> is a peer user whose owner is <paramref name="targetUserId" />.
        /// </summary>
        private static bool IsRealPeer(Defer<IDbContextFactory> dbContextFactory, int candidateUserId, int targetUserId)
        {
            using (EnterpriseServerContext db = dbContextFactory.Value.Create())
            {
                // All three conditions must hold. A peer user owned by someone else, or a non-peer
                // user owned by the target, does not qualify.
                return db.Users.Any(u => u.UserID == candidateUserId
                                         && u.OwnerID == targetUserId
                                         && u.IsPeer);
            }
        }

        /// <summary>
        /// Guards tag writes: the item owning the tag and the linked item must both belong to the user.
        /// User tags must name a peer of the user; task tags skip the tag owner check.
        /// </summary>
        public static void ValidateTagWrite(Defer<IDbContextFactory> dbContextFactory, int userId, Base.Documentation.Tags.TagType tagType, int tagTypeId, LinkedItemType linkedItemType, int linkedItemId = 0)
        {
            // The tag-owner comparison runs unless a case below turns it off.
            var checkTagOwner = true;
            switch (tagType)
            {
                case Base.Documentation.Tags.TagType.None:
                // None and Task tags carry no owning item, so only the linked item is checked.
                case Base.Documentation.Tags.TagType.Task:
                    checkTagOwner = false;
                    break;
                case Base.Documentation.Tags.TagType.User:
                    // A user tag is valid only if the tagged user is a peer owned by the caller.
                    // For example, a user with OwnerID 5 and IsPeer true may be tagged by user 5
                    // but not by user 6.
                    if (!IsRealPeer(dbContextFactory, tagTypeId, userId))
                        throw new Exception($"User Id {tagTypeId} is not a peer of user {userId}.");
                    checkTagOwner = false;
                    break;
                case Base.Documentation.Tags.TagType.Note:
                case Base.Documentation.Tags.TagType.Password:
                case Base.Documentation.Tags.TagType.Asset:
                case Base.Documentation.Tags.TagType.Document:
                case Base.Documentation.Tags.TagType.Location:
                case Base.Documentation.Tags.TagType.HardwareInformation:
                // These types fall through with the check still on. Enum values not listed
                // anywhere in this switch also keep it on and then fail in GetTagOwner's default
                // branch.
                case Base.Documentation.Tags.TagType.PurchasedServices:
                    break;
                case Base.Documentation.Tags.TagType.AccountingRate:
                    throw new NotSupportedException($"Tag type '{tagType}' has no reachable GUI path and is not a valid tag to write.");
            }

            if (checkTagOwner)
            {
                var tagOwner = GetTagOwner(dbContextFactory, tagType, tagTypeId);
                // A null owner skips the comparison. An owner of 0 from a missing direct row
                // differs from any nonzero userId and throws. For example, user 5 tagging note 12,
                // which is owned by user 7, throws here.
                if (tagOwner.HasValue && tagOwner.Value != userId)
                    throw new Exception($"UserId for tag {tagType}:{tagTypeId}: {tagOwner.Value} does not match provided UserId: {userId}.");
            }

            // GalleryAlbum is sent to GetAlbumOwner because GetOwnerAndPrivacy throws for that
            // type. Every other type uses the owner half of its tuple.
            var linkedItemOwnerId = linkedItemType == LinkedItemType.GalleryAlbum
                ? GetAlbumOwner(dbContextFactory, linkedItemId)
                : GetOwnerAndPrivacy(dbContextFactory, linkedItemType, linkedItemId).UserId;

            // Owner 0 passes, which covers a missing linked item and the default linkedItemId of 0
            // when no row has that id.
            if (linkedItemOwnerId != 0 && linkedItemOwnerId != userId)
                throw new Exception($"UserId for LinkedItem {linkedItemType}:{linkedItemId}: {linkedItemOwnerId} does not match provided UserId: {userId}.");
        }

        private static int GetAlbumOwner(Defer<IDbContextFactory> dbContextFactory, int albumId)
        {
            using (EnterpriseServerContext db = dbContextFactory.Value.Create())
            {
                // Returns 0 when no album has the id, matching the missing-row convention used
                // above.
                return db.GalleryAlbum.Where(g => g.Id == albumId).Select(g => g.UserId).FirstOrDefault();
            }
        }
    }
}
