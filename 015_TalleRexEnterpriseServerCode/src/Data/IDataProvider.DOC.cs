using System;
using System.Data;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

namespace TalleRex.EnterpriseServer.Code.Data
{
    // The documentation controllers' procedures in the form 018's latest migrations define them: the caller (actorId) beside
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
    }
}
