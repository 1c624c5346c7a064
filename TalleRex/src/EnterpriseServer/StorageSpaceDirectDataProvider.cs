using Microsoft.ApplicationBlocks.Data;
using TalleRex.CoreEnterpriseServer;
using TalleRex.Providers.StorageSpaces.S2D;
using System;
using System.Data;
using System.Data.SqlClient;

namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Represents the data provider implementation for Storage Space Direct objects in the database.
    /// </summary>
    public class StorageSpaceDirectDataProvider : DataProviderBase<StorageSpaceDirectDataProvider>
    {
        #region Volume

        /// <summary>
        /// Retrieves a data set containing information about storage volumes, with optional filtering, sorting, and paging.
        /// </summary>
        /// <param name="filterColumn">The name of the column to filter the results by.</param>
        /// <param name="filterValue">The value to filter the specified column by.</param>
        /// <param name="sortColumn">The name of the column to sort the results by.</param>
        /// <param name="startRow">The first row number of the paged result set.</param>
        /// <param name="maximumRows">The maximum number of rows to include in the paged result set.</param>
        /// <returns>A data set containing information about the storage volumes.</returns>
        public static DataSet GetStorageVolumesPaged(string filterColumn,
                                                    string filterValue,
                                                    string sortColumn,
                                                    int startRow,
                                                    int maximumRows)
        {
            // Filter and sort column names pass through VerifyColumnName and the filter value
            // through VerifyColumnValue before they reach the procedure, so the procedure can use
            // them in the query it builds. Paging is done by the procedure, from startRow for at
            // most maximumRows rows.
            return SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, "GetStorageVolumesPaged",
                   new SqlParameter("@FilterColumn", VerifyColumnName(filterColumn)),
                   new SqlParameter("@FilterValue", VerifyColumnValue(filterValue)),
                   new SqlParameter("@SortColumn", VerifyColumnName(sortColumn)),
                   new SqlParameter("@StartRow", startRow),
                   new SqlParameter("@MaximumRows", maximumRows));
        }

        /// <summary>
        /// Retrieves a data reader containing information about a storage volume with the specified ID.
        /// </summary>
        /// <param name="id">The ID of the storage volume to retrieve.</param>
        /// <returns>A data reader containing information about the storage volume with the specified ID.</returns>
        public static IDataReader GetStorageVolumeById(int id)
        {
            // The caller owns the returned reader and must dispose it, because the connection it
            // reads from stays open until then.
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure,
                "GetStorageVolumeById",
                new SqlParameter("@ID", id));
        }

        /// <summary>
        /// Inserts a storage volume into the database.
        /// </summary>
        /// <param name="volume">The storage volume to insert into the database.</param>
        /// <returns>The ID of the newly inserted storage volume.</returns>
        public static int InsertStorageVolume(StorageVolume volume)
        {
            // The procedure writes the new identity into this output parameter, so it has to be
            // declared before the call and read only after it.
            var insertParam = new SqlParameter("@ID", SqlDbType.Int)
            {
                Direction = ParameterDirection.Output
            };

            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                "InsertStorageVolume",
                insertParam,
                new SqlParameter("@Name", volume.Name),
                new SqlParameter("@ServiceID", volume.ServiceId),
                new SqlParameter("@Path", volume.Path),
                new SqlParameter("@DriveLetter", volume.DriveLetter),
                new SqlParameter("@FileServer", volume.FileServer),
                new SqlParameter("@FileSystem", volume.FileSystem),
                new SqlParameter("@SizeBytesPerformance", volume.SizeBytesPerformance),
                new SqlParameter("@SizeBytesCapacity", volume.SizeBytesCapacity)
            );

            // The ID is read from the output parameter only after ExecuteNonQuery returns. If the
            // procedure never sets it, the value is DBNull and Convert.ToInt32 throws.
            return Convert.ToInt32(insertParam.Value);
        }

        /// <summary>
        /// Updates a storage volume in the database.
        /// </summary>
        /// <param name="volume">The storage volume to update.</param>
        /// <returns>The ID of the updated storage volume.</returns>
        public static int UpdateStorageVolume(StorageVolume volume)
        {
            // Only the name and the two size fields are sent. Service, path, drive letter, file
            // server and file system keep the values they were given at insert.
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                "UpdateStorageVolume",
                new SqlParameter("@ID", volume.Id),
                new SqlParameter("@Name", volume.Name),
                new SqlParameter("@SizeBytesPerformance", volume.SizeBytesPerformance),
                new SqlParameter("@SizeBytesCapacity", volume.SizeBytesCapacity)
            );

            // The passed-in ID is returned as it is, whether or not any row matched.
            return volume.Id;
        }

        /// <summary>
        /// Checks if there is any storage space that corresponds to the specified volume ID.
        /// </summary>
        /// <param name="id">The ID of the volume to check.</param>
        /// <returns>True if there is any storage space for the specified volume ID; otherwise, false.</returns>
        public static bool AnyStorageSpaceByVolumeId(int id)
        {
            // This is a direct select on StorageSpaces filtered by VolumeId. It returns true if at
            // least one storage space still points at the volume, so callers can check this before
            // RemoveStorageVolume.
            return new SqlCommandBuilder().AddObject(new { VolumeId = id })
                        .GetSelectCommand("StorageSpaces", "VolumeId")
                    .Any(ConnectionString);
        }

        /// <summary>
        /// Removes a storage volume with the specified ID from the database.
        /// </summary>
        /// <param name="id">The ID of the storage volume to remove.</param>
        public static void RemoveStorageVolume(int id)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure,
                "RemoveStorageVolume",
                new SqlParameter("@ID", id));
        }
        #endregion

        /// <summary>
        /// Sets the UNC path of a single storage space folder, found by its ID.
        /// </summary>
        public static void UpdateUncPath(int ssFolderId, string uncPath)
        {
            SqlHelper.ExecuteNonQuery(
                connectionString: ConnectionString,
                commandType: CommandType.StoredProcedure,
                commandText: "UpdateStorageSpaceFolderUncPath",
                commandParameters: new SqlParameter[] { new SqlParameter("@ID", ssFolderId), new SqlParameter("@UncPath", uncPath) }
            );
        }
    }
}
