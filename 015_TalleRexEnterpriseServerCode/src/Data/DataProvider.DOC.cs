using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;

namespace TalleRex.EnterpriseServer.Code.Data
{
    // The documentation controllers' procedures with the parameters of 018's latest versions of them.
    public partial class DataProvider
    {
        public void UpdateTaggedItemsNameByTagTypeAndTagTypeId(int tagType, int tagTypeId, int linkedItemType, string tagTypeName)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@TagType", tagType), new SqlParameter("@TagTypeId", tagTypeId), new SqlParameter("@LinkedItemType", linkedItemType), new SqlParameter("@TagTypeName", (object)tagTypeName ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateTaggedItemsNameByTagTypeAndTagTypeId", parameters.ToArray());
        }

        public IDataReader GetNotesPaged(int actorId, int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, TaggedItem[] tags)
        {
            var parameters = PagedParameters(actorId, userId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
            parameters.Add(TagsFilterParameter(tags));
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetNotesPaged", parameters.ToArray());
        }

        public IDataReader GetRelatedNotesByTagsPaged(int actorId, int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int tagType, int tagTypeId, int linkedItemId, int linkedItemType)
        {
            var parameters = PagedParameters(actorId, userId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
            parameters.AddRange(new[] { new SqlParameter("@TagType", tagType), new SqlParameter("@TagTypeId", tagTypeId), new SqlParameter("@LinkedItemId", linkedItemId), new SqlParameter("@LinkedItemType", linkedItemType) });
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRelatedNotesByTagsPaged", parameters.ToArray());
        }

        public IDataReader GetNoteById(int actorId, int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@Id", id) };
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetNoteById", parameters.ToArray());
        }

        public void UpdateNote(int noteId, string note, bool isPrivate, int userId, DateTime createdDate, DateTime updatedDate, int updatedBy, bool useInAIDecisionMaking)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", noteId), new SqlParameter("@IsPrivate", isPrivate), new SqlParameter("@UserId", userId), new SqlParameter("@NoteText", (object)note ?? DBNull.Value), new SqlParameter("@CreatedDate", createdDate), new SqlParameter("@UpdatedDate", updatedDate), new SqlParameter("@UpdatedBy", updatedBy), new SqlParameter("@UseInAIDecisionMaking", useInAIDecisionMaking) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateNote", parameters.ToArray());
        }

        public IDataReader GetCertificatesPaged(int actorId, int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, TaggedItem[] tags, bool showDeleted)
        {
            var parameters = PagedParameters(actorId, userId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
            parameters.Add(TagsFilterParameter(tags));
            parameters.Add(new SqlParameter("@ShowDeleted", showDeleted));
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetCertificatesPaged", parameters.ToArray());
        }

        public IDataReader GetCertificateById(int actorId, int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@Id", id) };
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetCertificateById", parameters.ToArray());
        }

        private static List<SqlParameter> PagedParameters(int actorId, int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@FilterColumn", (object)filterColumn ?? ""), new SqlParameter("@FilterValue", (object)filterValue ?? ""), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows), new SqlParameter("@UserId", userId) };
        }

        // The DocumentationTagsFilter table type (TagType int, TagTypeId int); no tags gives an empty table.
        private static SqlParameter TagsFilterParameter(TaggedItem[] tags)
        {
            var table = new DataTable();
            table.Columns.Add("TagType", typeof(int));
            table.Columns.Add("TagTypeId", typeof(int));
            foreach (var tag in tags ?? Array.Empty<TaggedItem>())
                table.Rows.Add((int)tag.TagType, tag.TagTypeId);
            return new SqlParameter("@Tags", table) { SqlDbType = SqlDbType.Structured, TypeName = "DocumentationTagsFilter" };
        }
    }
}
