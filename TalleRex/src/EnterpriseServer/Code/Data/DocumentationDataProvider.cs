/*
 * Runs the gallery album and gallery image stored procedures through SqlHelper, one call per
 * method. Each call uses the inherited ConnectionString and puts the inherited ObjectQualifier in
 * front of the procedure name. Read methods hand back an open IDataReader that the caller must
 * close, since the reader holds the connection; write methods use ExecuteNonQuery. Add methods
 * return the new row's id from an @Id output parameter, and update methods stamp @UpdatedDate with
 * DateTime.Now, the server's local time.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.ApplicationBlocks.Data;

namespace TalleRex.EnterpriseServer.Code.Data
{
    public class DocumentationDataProvider : DataProviderBase<DocumentationDataProvider>, IDocumentationDataProvider
    {
        /// <summary>
        /// An id that matches no row yields an empty reader rather than an exception.
        /// </summary>
        public IDataReader GetGalleryAlbumById(long id)
        {
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "GetGalleryAlbumById",
                new SqlParameter("@Id", id));
        }

        public IDataReader GetGalleryAlbumByUserId(long userId)
        {
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "GetGalleryAlbumByUserId",
                new SqlParameter("@UserId", userId));
        }

        /// <summary>
        /// Inserts an album and returns the id the procedure writes back. Owner and creator are
        /// passed separately, so one user can create an album owned by another.
        /// </summary>
        public long AddGalleryAlbum(int userId, string name, int createdBy, bool isPrivate)
        {
            // An output parameter has no value to infer its type from, so BigInt is set explicitly
            // to carry the long id back.
            SqlParameter pId = new SqlParameter("@Id", SqlDbType.BigInt);
            pId.Direction = ParameterDirection.Output;
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "AddGalleryAlbum",
                pId,
                new SqlParameter("@UserId", userId),
                new SqlParameter("@Name", name),
                new SqlParameter("@CreatedBy", createdBy),
                new SqlParameter("@IsPrivate", isPrivate));
            // The output value is filled in only after ExecuteNonQuery has returned.
            return Convert.ToInt32(pId.Value);
        }

        public void UpdateGalleryAlbum(long id, int userId, string name, int updatedBy, bool isPrivate)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "UpdateGalleryAlbum",
                new SqlParameter("@Id", id),
                new SqlParameter("@UserId", userId),
                new SqlParameter("@Name", name),
                new SqlParameter("@UpdatedDate", DateTime.Now),
                new SqlParameter("@UpdatedBy", updatedBy),
                new SqlParameter("@IsPrivate", isPrivate));
        }

        /// <summary>
        /// Sends only the id; any effect on the album's images is left to the stored procedure.
        /// </summary>
        public void DeleteGalleryAlbum(long id)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "DeleteGalleryAlbum",
                new SqlParameter("@Id", id));
        }

        public IDataReader GetGalleryImageInfoById(long id)
        {
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "GetGalleryImageInfoById",
                new SqlParameter("@Id", id));
        }

        public IDataReader GetGalleryImageInfoByGalleryAlbumId(long id)
        {
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "GetGalleryImageInfoByGalleryAlbumId",
                new SqlParameter("@GalleryAlbumId", id));
        }

        /// <summary>
        /// Follows the AddGalleryAlbum output-parameter pattern. The argument order in the call can
        /// differ from the signature because SqlClient binds stored procedure parameters by name.
        /// </summary>
        public long AddGalleryImageInfo(long galleryAlbumId, Guid idDocument, string externalPath, string name, DateTime dateOfCreation,
            string title, string hashtags, int createdBy, bool isMainImage)
        {
            SqlParameter pId = new SqlParameter("@Id", SqlDbType.BigInt);
            pId.Direction = ParameterDirection.Output;
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "AddGalleryImageInfo",
                pId,
                new SqlParameter("@GalleryAlbumId", galleryAlbumId),
                new SqlParameter("@IdDocument", idDocument),
                new SqlParameter("@ExternalPath", externalPath),
                new SqlParameter("@Name", name),
                new SqlParameter("@DateOfCreation", dateOfCreation),
                new SqlParameter("@Title", title),
                new SqlParameter("@Hashtags", hashtags),
                new SqlParameter("@IsMainImage", isMainImage),
                new SqlParameter("@CreatedBy", createdBy));
            return Convert.ToInt32(pId.Value);
        }

        public void UpdateGalleryImageInfo(long id, long galleryAlbumId, Guid idDocument, string externalPath, string name, DateTime dateOfCreation,
            string title, string hashtags, int updatedBy, bool isMainImage)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "UpdateGalleryImageInfo",
                new SqlParameter("@Id", id),
                new SqlParameter("@GalleryAlbumId", galleryAlbumId),
                new SqlParameter("@IdDocument", idDocument),
                new SqlParameter("@ExternalPath", externalPath),
                new SqlParameter("@Name", name),
                new SqlParameter("@DateOfCreation", dateOfCreation),
                new SqlParameter("@Title", title),
                new SqlParameter("@Hashtags", hashtags),
                new SqlParameter("@IsMainImage", isMainImage),
                new SqlParameter("@UpdatedDate", DateTime.Now),
                new SqlParameter("@UpdatedBy", updatedBy));
        }

        /// <summary>
        /// Only the procedure call runs for this id; this method does not touch the document behind
        /// IdDocument.
        /// </summary>
        public void DeleteGalleryImageInfo(long id)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "DeleteGalleryImageInfo",
                new SqlParameter("@Id", id));
        }
    }
}
