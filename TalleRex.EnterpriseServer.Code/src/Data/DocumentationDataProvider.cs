using System;
using System.Data;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;

namespace TalleRex.EnterpriseServer.Code.Data
{
    /// <summary>
    /// Stores and reads gallery albums and images: each call runs the
    /// stored procedure of its name with the parameters of TalleRex.EnterpriseServer.DataBase's latest version of it.
    /// </summary>
    public class DocumentationDataProvider : DataProviderBase, IDocumentationDataProvider
    {
        public DocumentationDataProvider(IConfiguration configuration) : base(configuration)
        {
        }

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
        /// AddGalleryAlbum (Migration 2015) takes no type; the GalleryAlbum.Type column (Migration 4262, default 0) is
        /// set on the new row afterwards.
        /// </summary>
        public long AddGalleryAlbum(int userId, string name, int createdBy, bool isPrivate, int type)
        {
            SqlParameter pId = new SqlParameter("@Id", SqlDbType.BigInt);
            pId.Direction = ParameterDirection.Output;
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "AddGalleryAlbum",
                pId,
                new SqlParameter("@UserId", userId),
                new SqlParameter("@Name", name),
                new SqlParameter("@CreatedBy", createdBy),
                new SqlParameter("@IsPrivate", isPrivate));
            long id = Convert.ToInt64(pId.Value);
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.Text,
                "UPDATE dbo.GalleryAlbum SET [Type] = @Type WHERE Id = @Id",
                new SqlParameter("@Type", type),
                new SqlParameter("@Id", id));
            return id;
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

        public long AddGalleryImageInfo(long galleryAlbumId, Guid idDocument, string externalPath, string name, DateTime dateOfCreation,
            string title, string hashtags, int createdBy, bool isMainImage, string propertyName)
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
                new SqlParameter("@CreatedBy", createdBy),
                new SqlParameter("@PropertyName", (object)propertyName ?? DBNull.Value));
            return Convert.ToInt64(pId.Value);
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

        public void DeleteGalleryImageInfo(long id)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                ObjectQualifier + "DeleteGalleryImageInfo",
                new SqlParameter("@Id", id));
        }

        /// <summary>
        /// The GalleryImageInfo.PropertyName column (Migration 3055) AddGalleryImageInfo stored; no procedure reads it.
        /// </summary>
        public string GetPropertyName(long imageId)
        {
            return SqlHelper.ExecuteScalar(ConnectionString, CommandType.Text,
                "SELECT PropertyName FROM dbo.GalleryImageInfo WHERE Id = @Id",
                new SqlParameter("@Id", imageId)) as string;
        }
    }
}
