using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using DocumentationAccess = TalleRex.EnterpriseServer.Base.Documentation.Access.AccessStatus;

namespace TalleRex.EnterpriseServer.Code.Documentation.Access
{
    /// <summary>
    /// Owns the documentation access request history: recording, listing, and the full approval
    /// workflow, independent of which page asked for it.
    /// </summary>
    public static class DocumentationAccessRequestHistory
    {
        public const Int32 StatusPending = 1;
        public const Int32 StatusApproved = 2;
        public const Int32 StatusDeclined = 3;
        public const Int32 StatusExpired = 4;
        public const Int32 StatusWithdrawn = 5;

        /// <summary>
        /// Usernames stored on history rows are cut to this many characters.
        /// </summary>
        private const Int32 UsernameLength = 50;

        /// <summary>Requests still awaiting a decision. A pending request past its expiry is already gone.</summary>
        public static IQueryable<DocumentationAccessRequestsEntity> Pending(EnterpriseServerContext db, DateTime nowUtc)
        {
            // A history row counts as pending only while a matching access item for the same
            // requester and item is still pending too. A row whose access item has been decided or
            // removed drops out even though its own status is still pending.
            return db.DocumentationAccessRequests.Where(h =>
                h.Status == StatusPending
                && (h.ExpiresDateUtc == null || h.ExpiresDateUtc > nowUtc)
                && db.AccessItems.Any(ai =>
                    ai.LinkedItemType == h.LinkedItemType
                    && ai.LinkedItemId == h.LinkedItemId
                    && ai.AccessUserId == h.RequesterUserId
                    && ai.AccessStatus == (Int32)DocumentationAccess.Pending));
        }

        /// <summary>
        /// Records a request at the moment it is made. Any request it supersedes is withdrawn first,
        /// and both changes are saved together.
        /// </summary>
        public static void RecordRequest(EnterpriseServerContext db, Int32 accessItemId, DateTime nowUtc)
        {
            AccessItemsEntity accessItem = db.AccessItems.FirstOrDefault(x => x.ID == accessItemId);
            // An unknown access item id records nothing. No withdrawals happen and nothing is
            // saved.
            if (accessItem == null)
            {
                return;
            }

            // The pending rows are loaded first and the expiry test runs in memory. A pending row
            // already past its expiry is left as it is rather than withdrawn, because Pending
            // already treats it as gone.
            List<DocumentationAccessRequestsEntity> superseded = db.DocumentationAccessRequests.Where(h =>
                h.LinkedItemType == accessItem.LinkedItemType
                && h.LinkedItemId == accessItem.LinkedItemId
                && h.RequesterUserId == accessItem.AccessUserId
                && h.Status == StatusPending).ToList()
                .Where(h => h.ExpiresDateUtc == null || h.ExpiresDateUtc > nowUtc)
                .ToList();

            foreach (DocumentationAccessRequestsEntity request in superseded)
            {
                request.Status = StatusWithdrawn;
            }

            // The withdrawals and the new row are written by the one SaveChanges below, so a
            // failure leaves neither change saved.
            db.DocumentationAccessRequests.Add(NewRow(db, accessItem, nowUtc));
            db.SaveChanges();
        }

        /// <summary>
        /// Records the decision on a request. Reopens the existing pending row when there is one, so the
        /// history keeps a single entry per request rather than a pair.
        /// </summary>
        public static void RecordReview(
            EnterpriseServerContext db,
            AccessItemsEntity accessItem,
            Boolean approved,
            Int32 reviewerUserId,
            String comment,
            Int32? viewHours,
            DateTime reviewedUtc)
        {
            // There is no expiry test here, unlike RecordRequest. The newest pending row by Id is
            // reopened even if its expiry has passed. Any older pending rows for the same
            // requester and item keep their pending status.
            DocumentationAccessRequestsEntity row = db.DocumentationAccessRequests
                .Where(h =>
                    h.LinkedItemType == accessItem.LinkedItemType
                    && h.LinkedItemId == accessItem.LinkedItemId
                    && h.RequesterUserId == accessItem.AccessUserId
                    && h.Status == StatusPending)
                .OrderByDescending(h => h.Id)
                .FirstOrDefault();

            if (row == null)
            {
                // With no pending row to reopen, the entry is dated from the access item's own
                // creation date rather than the review time. This keeps CreatedDateUtc as the
                // moment of the request.
                row = NewRow(db, accessItem, accessItem.CreatedDate);
                db.DocumentationAccessRequests.Add(row);
            }

            // When an older pending row is reopened, it is repointed at the access item being
            // reviewed.
            row.AccessItemId = accessItem.ID;
            row.Status = approved ? StatusApproved : StatusDeclined;
            row.ReviewedBy = reviewerUserId;
            row.ReviewedByUsername = Username(db, reviewerUserId);
            row.ReviewedDateUtc = reviewedUtc;
            row.ReviewComment = comment;
            // A decline always clears ViewHours, so viewing hours are only kept on approved rows.
            row.ViewHours = approved ? viewHours : null;

            db.SaveChanges();
        }

        /// <summary>Builds a pending row, keeping the owner and item name denormalised for the history screen.</summary>
        private static DocumentationAccessRequestsEntity NewRow(EnterpriseServerContext db, AccessItemsEntity accessItem, DateTime createdUtc)
        {
            (Int32? ownerUserId, String itemName) = DescribeItem(db, (LinkedItemType)accessItem.LinkedItemType, accessItem.LinkedItemId);

            return new DocumentationAccessRequestsEntity
            {
                LinkedItemType = accessItem.LinkedItemType,
                LinkedItemId = accessItem.LinkedItemId,
                AccessItemId = accessItem.ID,
                OwnerUserId = ownerUserId,
                OwnerUsername = ownerUserId == null ? null : Username(db, ownerUserId.Value),
                ItemName = itemName,
                RequesterUserId = accessItem.AccessUserId,
                RequesterUsername = Username(db, accessItem.AccessUserId),
                Reason = accessItem.RequestReason,
                IPAddress = accessItem.IPAddress,
                CreatedDateUtc = createdUtc,
                ExpiresDateUtc = accessItem.RequestExpirationDateUtc,
                Status = StatusPending
            };
        }

        /// <summary>
        /// Resolves the item's owning user and a readable name. A missing item still gets a request recorded
        /// against it.
        /// </summary>
        private static (Int32? OwnerUserId, String ItemName) DescribeItem(EnterpriseServerContext db, LinkedItemType type, Int32 id)
        {
            // An item type not listed here, or an item that no longer exists, yields no owner and
            // no name. The request is still recorded.
            return type switch
            {
                LinkedItemType.Password => db.Passwords.Where(x => x.ID == id)
                    .Select(x => new { x.UserId, x.Description }).FirstOrDefault() is var p && p != null
                    ? ((Int32?)p.UserId, p.Description) : (null, null),
                LinkedItemType.Certificate => db.Certificates.Where(x => x.ID == id)
                    .Select(x => new { x.UserId, x.Description }).FirstOrDefault() is var c && c != null
                    ? ((Int32?)c.UserId, c.Description) : (null, null),
                LinkedItemType.Note => db.Notes.Where(x => x.ID == id)
                    .Select(x => new { x.UserId }).FirstOrDefault() is var n && n != null
                    ? ((Int32?)n.UserId, $"Note #{id}") : (null, null),
                LinkedItemType.Asset => db.AssetManagerAssets.Where(x => x.Id == id)
                    .Select(x => new { x.UserId, x.Name }).FirstOrDefault() is var a && a != null
                    ? ((Int32?)a.UserId, a.Name) : (null, null),
                LinkedItemType.GalleryAlbum => db.GalleryAlbum.Where(x => x.Id == id)
                    .Select(x => new { x.UserId, x.Name }).FirstOrDefault() is var g && g != null
                    ? ((Int32?)g.UserId, g.Name) : (null, null),
                _ => (null, null)
            };
        }

        private static String Username(EnterpriseServerContext db, Int32 userId)
        {
            String username = db.Users.Where(u => u.UserID == userId).Select(u => u.Username).FirstOrDefault();
            // A user that does not exist gives a null username, which Truncate passes through
            // unchanged.
            return Truncate(username!, UsernameLength);
        }

        private static String? Truncate(String value, Int32 length)
        {
            // Only longer values are shortened. A 60-character name keeps its first 50 characters,
            // and a name of 50 or fewer is returned as is.
            return value == null || value.Length <= length ? value : value.Substring(0, length);
        }
    }
}
