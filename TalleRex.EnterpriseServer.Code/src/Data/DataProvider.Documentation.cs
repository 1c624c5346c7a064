using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Documentation;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Code.Common;

namespace TalleRex.EnterpriseServer.Code.Data
{
    // The documentation controllers' procedures with the parameters of TalleRex.EnterpriseServer.DataBase's latest versions of them.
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
            parameters.Add(DocumentationTagsParameter(tags));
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
            parameters.Add(DocumentationTagsParameter(tags));
            parameters.Add(new SqlParameter("@ShowDeleted", showDeleted));
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetCertificatesPaged", parameters.ToArray());
        }

        public IDataReader GetCertificateById(int actorId, int id)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@Id", id) };
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetCertificateById", parameters.ToArray());
        }

        public IDataReader GetRelatedPasswordsByTagsPaged(int actorId, int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int tagType, int tagTypeId, int linkedItemId, int linkedItemType, bool showDeleted)
        {
            var parameters = PagedParameters(actorId, userId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
            parameters.AddRange(new[] { new SqlParameter("@TagType", tagType), new SqlParameter("@TagTypeId", tagTypeId), new SqlParameter("@LinkedItemId", linkedItemId), new SqlParameter("@LinkedItemType", linkedItemType), new SqlParameter("@ShowDeleted", showDeleted) });
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetRelatedPasswordsByTagsPaged", parameters.ToArray());
        }

        public void UpdatePassword(int passwordId, string description, bool isPrivate, int userId, DateTime createdDate, DateTime updatedDate, int updatedBy, string version, bool notifyOnAccess, bool? containsMfaSecretKey)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", passwordId), new SqlParameter("@IsPrivate", isPrivate), new SqlParameter("@UserId", userId), new SqlParameter("@Description", (object)description ?? DBNull.Value), new SqlParameter("@CreatedDate", createdDate), new SqlParameter("@UpdatedDate", updatedDate), new SqlParameter("@UpdatedBy", updatedBy), new SqlParameter("@Version", (object)version ?? DBNull.Value), new SqlParameter("@NotifyOnAccess", notifyOnAccess), new SqlParameter("@ContainsMfaSecretKey", (object)containsMfaSecretKey ?? DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdatePassword", parameters.ToArray());
        }

        // No procedure in TalleRex.EnterpriseServer.DataBase looks a password up by name: the description is stored encrypted (UpdatePassword), so the
        // lookup opens the key the way TalleRex.EnterpriseServer.DataBase's procedures do.
        public int GetPasswordByName(int userId, string name)
        {
            var result = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text,
                "EXEC OpenCYNEDEXKey; " +
                "SELECT TOP 1 ID FROM dbo.Passwords WHERE UserId = @UserId AND ISNULL(dbo.CYNEDEXDecryptString(Description), Description) = @Name ORDER BY ID; " +
                "EXEC CloseCYNEDEXKey;",
                new SqlParameter("@UserId", userId), new SqlParameter("@Name", (object)name ?? DBNull.Value));
            return result == null || result == DBNull.Value ? 0 : Convert.ToInt32(result);
        }

        public IDataReader GetPackage(int actorId, int? packageId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@PackageId", (object)packageId ?? DBNull.Value) };
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetPackage", parameters.ToArray());
        }

        public IDataReader GetAccessItemsByLinkedItemIdAndLinkedItemTypeAndAccessUserId(int linkedItemId, int linkedItemType, int accessUserId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@LinkedItemType", linkedItemType), new SqlParameter("@LinkedItemId", linkedItemId), new SqlParameter("@AccessUserId", accessUserId) };
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetAccessItemsByLinkedItemIdAndLinkedItemTypeAndAccessUserId", parameters.ToArray());
        }

        // No procedure in TalleRex.EnterpriseServer.DataBase for this: parameterized statements on AccessItems, one user at a time.
        public AccessItemModel[] AddOrUpdateAccessItem(AccessStatus accessStatus, AccessItemModel[] accessUsers, LinkedItemType linkedItemType, int linkedItemId, DateTime createdDate, string comment, int updatedBy, DateTime updatedDate, DateTime? settedAccessAvailable, int? viewAvaialbleHours)
        {
            var added = new List<AccessItemModel>();
            foreach (var user in accessUsers ?? Array.Empty<AccessItemModel>())
            {
                var updated = SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text,
                    "UPDATE dbo.AccessItems SET AccessStatus = @AccessStatus, Comment = @Comment, UpdatedBy = @UpdatedBy, UpdatedDate = @UpdatedDate, " +
                    "SettedAccessAvailable = @SettedAccessAvailable, ViewAvaialbleHours = @ViewAvaialbleHours " +
                    "WHERE LinkedItemType = @LinkedItemType AND LinkedItemId = @LinkedItemId AND AccessUserId = @AccessUserId",
                    AccessItemParameters(accessStatus, user, linkedItemType, linkedItemId, createdDate, comment, updatedBy, updatedDate, settedAccessAvailable, viewAvaialbleHours));
                if (updated > 0)
                    continue;
                SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text,
                    "INSERT INTO dbo.AccessItems (LinkedItemType, LinkedItemId, CreatedDate, AccessStatus, AccessUserId, Comment, UpdatedBy, UpdatedDate, SettedAccessAvailable, ViewAvaialbleHours) " +
                    "VALUES (@LinkedItemType, @LinkedItemId, @CreatedDate, @AccessStatus, @AccessUserId, @Comment, @UpdatedBy, @UpdatedDate, @SettedAccessAvailable, @ViewAvaialbleHours)",
                    AccessItemParameters(accessStatus, user, linkedItemType, linkedItemId, createdDate, comment, updatedBy, updatedDate, settedAccessAvailable, viewAvaialbleHours));
                added.Add(user);
            }
            return added.ToArray();
        }

        private static SqlParameter[] AccessItemParameters(AccessStatus accessStatus, AccessItemModel user, LinkedItemType linkedItemType, int linkedItemId, DateTime createdDate, string comment, int updatedBy, DateTime updatedDate, DateTime? settedAccessAvailable, int? viewAvaialbleHours)
        {
            return new[] { new SqlParameter("@AccessStatus", (int)accessStatus), new SqlParameter("@AccessUserId", user.AccessUserId), new SqlParameter("@LinkedItemType", (int)linkedItemType), new SqlParameter("@LinkedItemId", linkedItemId), new SqlParameter("@CreatedDate", createdDate), new SqlParameter("@Comment", (object)comment ?? DBNull.Value), new SqlParameter("@UpdatedBy", updatedBy), new SqlParameter("@UpdatedDate", updatedDate), new SqlParameter("@SettedAccessAvailable", (object)settedAccessAvailable ?? DBNull.Value), new SqlParameter("@ViewAvaialbleHours", (object)viewAvaialbleHours ?? DBNull.Value) };
        }

        // The rule AccessItemsController applies to one row (hours since SettedAccessAvailable beyond ViewAvaialbleHours,
        // -1 never expires), for all rows, with the deletion delay.
        public List<AccessItem> GetAccessItemsExpiredAccess(int deletionDelayDays)
        {
            var reader = SqlHelper.ExecuteReader(ConnectionString, CommandType.Text,
                "SELECT * FROM dbo.AccessItems WHERE SettedAccessAvailable IS NOT NULL AND ViewAvaialbleHours IS NOT NULL AND ViewAvaialbleHours <> -1 " +
                "AND DATEADD(hour, ViewAvaialbleHours, SettedAccessAvailable) < DATEADD(day, -@DeletionDelayDays, GETUTCDATE())",
                new SqlParameter("@DeletionDelayDays", deletionDelayDays));
            return ObjectUtils.CreateListFromDataReader<AccessItem>(reader);
        }

        public GeneralAccessToken GetGeneralAccessTokenByGuid(string accessTokenGuid)
        {
            if (!Guid.TryParse(accessTokenGuid, out var guid))
                return null;
            var parameters = new List<SqlParameter> { new SqlParameter("@AccessTokenGuid", guid) };
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "GetGeneralAccessTokenByGuid", parameters.ToArray())
                .FillObjectFromDataReader<GeneralAccessToken>();
        }

        // Owners of documentation items (no procedure in TalleRex.EnterpriseServer.DataBase reads them alone); 0 when there is no such item.
        public int GetUserIdByPasswordId(int passwordId) => OwnerOf("SELECT UserId FROM dbo.Passwords WHERE ID = @Id", passwordId);
        public int GetUserIdByCertificateId(int certificateId) => OwnerOf("SELECT UserId FROM dbo.Certificates WHERE ID = @Id", certificateId);
        public int GetUserIdByNoteId(int noteId) => OwnerOf("SELECT UserId FROM dbo.Notes WHERE ID = @Id", noteId);

        private int OwnerOf(string sql, int id)
        {
            var result = SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text, sql, new SqlParameter("@Id", id));
            return result == null || result == DBNull.Value ? 0 : Convert.ToInt32(result);
        }

        // Migration 3173's procedure also sets ExpirationDate; a pending request repeated from another address has none.
        public void UpdateAccessItemExtraData(int id, string ipAddress)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("@Id", id), new SqlParameter("@IPAddress", (object)ipAddress ?? DBNull.Value), new SqlParameter("@ExpirationDate", DBNull.Value) };
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, ObjectQualifier + "UpdateAccessItemExtraData", parameters.ToArray());
        }

        private static List<SqlParameter> PagedParameters(int actorId, int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            return new List<SqlParameter> { new SqlParameter("@ActorId", actorId), new SqlParameter("@FilterColumn", (object)filterColumn ?? ""), new SqlParameter("@FilterValue", (object)filterValue ?? ""), new SqlParameter("@SortColumn", (object)sortColumn ?? DBNull.Value), new SqlParameter("@StartRow", startRow), new SqlParameter("@MaximumRows", maximumRows), new SqlParameter("@UserId", userId) };
        }
    }
}
