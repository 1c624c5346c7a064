using System;
using System.Data;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Documentation;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.System;

namespace TalleRex.EnterpriseServer.Code.Data
{
    // The documentation controllers' procedures in the form TalleRex.EnterpriseServer.DataBase's latest migrations define them: the caller (actorId) beside
    // the owner, tag filters as a DocumentationTagsFilter table (Migration 3257), showDeleted (Migration 4980).
    public partial interface IDataProvider
    {
        void UpdateTaggedItemsNameByTagTypeAndTagTypeId(int tagType, int tagTypeId, int linkedItemType, string tagTypeName);

        /// <summary>Two result sets: the total count, then the page (GetNotesPaged, Migration 4782).</summary>
        IDataReader GetNotesPaged(int actorId, int userId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, TaggedItem[] tags);
        IDataReader GetRelatedNotesByTagsPaged(int actorId, int userId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, int tagType, int tagTypeId, int linkedItemId, int linkedItemType);
        /// <summary>One row per tag of the note, readable only with documentation access (Migration 4704).</summary>
        IDataReader GetNoteById(int actorId, int id);
        void UpdateNote(int noteId, string note, bool isPrivate, int userId, DateTime createdDate, DateTime updatedDate,
            int updatedBy, bool useInAIDecisionMaking);

        IDataReader GetCertificatesPaged(int actorId, int userId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, TaggedItem[] tags, bool showDeleted);
        IDataReader GetCertificateById(int actorId, int id);

        IDataReader GetRelatedPasswordsByTagsPaged(int actorId, int userId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, int tagType, int tagTypeId, int linkedItemId, int linkedItemType, bool showDeleted);
        /// <summary>UpdatePassword as Migration 4555 defines it (NotifyOnAccess, ContainsMfaSecretKey).</summary>
        void UpdatePassword(int passwordId, string description, bool isPrivate, int userId, DateTime createdDate, DateTime updatedDate,
            int updatedBy, string version, bool notifyOnAccess, bool? containsMfaSecretKey);
        /// <summary>The id of the user's password whose (decrypted) description is name; 0 when there is none.</summary>
        int GetPasswordByName(int userId, string name);
        /// <summary>GetPackage for a package id that may be missing (a device without a space): NULL finds no package.</summary>
        IDataReader GetPackage(int actorId, int? packageId);

        IDataReader GetAccessItemsByLinkedItemIdAndLinkedItemTypeAndAccessUserId(int linkedItemId, int linkedItemType, int accessUserId);
        /// <summary>Updates the users' rows of the item, adds rows for the others; returns the users that had no row.</summary>
        AccessItemModel[] AddOrUpdateAccessItem(AccessStatus accessStatus, AccessItemModel[] accessUsers, LinkedItemType linkedItemType,
            int linkedItemId, DateTime createdDate, string comment, int updatedBy, DateTime updatedDate, DateTime? settedAccessAvailable,
            int? viewAvaialbleHours);
        /// <summary>Timed access rows whose hours ran out more than deletionDelayDays ago (never-expiring rows, -1 hours, excluded).</summary>
        List<AccessItem> GetAccessItemsExpiredAccess(int deletionDelayDays);
        /// <summary>The token with this guid (its data decrypted), or null.</summary>
        GeneralAccessToken GetGeneralAccessTokenByGuid(string accessTokenGuid);
        int GetUserIdByPasswordId(int passwordId);
        int GetUserIdByCertificateId(int certificateId);
        int GetUserIdByNoteId(int noteId);
        void UpdateAccessItemExtraData(int id, string ipAddress);
    }
}
