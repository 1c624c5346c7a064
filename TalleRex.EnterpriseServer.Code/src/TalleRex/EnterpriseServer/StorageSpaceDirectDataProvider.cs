/*
 * Reads and writes storage volume records and the UNC paths of storage space folders, mostly
 * through stored procedures called with SqlHelper. The alias on SqlCommandBuilder selects the
 * project's builder over the one in Microsoft.Data.SqlClient. That builder serves the one ad hoc
 * query, which checks whether any storage space still refers to a volume. All members are static
 * and use the connection string from DataProviderBase.
 */
using System;
using System.Linq;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using Microsoft.ApplicationBlocks.Data;
using System.Data;
using Microsoft.Data.SqlClient;
using TalleRex.Providers.StorageSpaces.S2D;
using TalleRex.Providers.StorageSpaces;
using System.IO;
using SqlCommandBuilder = TalleRex.EnterpriseServer.Code.Data.SqlCommandBuilder;

namespace TalleRex.EnterpriseServer
{
	public class StorageSpaceDirectDataProvider : DataProviderBase<StorageSpaceDirectDataProvider>
	{

		#region StorageVolume

		/// <summary>
		/// Filter and sort column names pass through VerifyColumnName, and the filter value through
		/// VerifyColumnValue, before they are sent. Paging works by start row plus a maximum row
		/// count.
		/// </summary>
		public static DataSet GetStorageVolumesPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			return SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, "GetStorageVolumesPaged",
				new SqlParameter("@FilterColumn", VerifyColumnName(filterColumn)),
				new SqlParameter("@FilterValue", VerifyColumnValue(filterValue)),
				new SqlParameter("@SortColumn", VerifyColumnName(sortColumn)),
				new SqlParameter("@StartRow", startRow),
				new SqlParameter("@MaximumRows", maximumRows));
		}

		/// <summary>
		/// Returns an open reader; the caller owns it and must dispose it to release the
		/// connection.
		/// </summary>
		public static IDataReader GetStorageVolumeById(int id)
		{
			return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, "GetStorageVolumeById",
				new SqlParameter("@ID", id));
		}

		public static int InsertStorageVolume(StorageVolume volume)
		{
			SqlParameter outputParam = new SqlParameter("@ID", SqlDbType.Int);
			outputParam.Direction = ParameterDirection.Output;

			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, "InsertStorageVolume",
				outputParam,
				new SqlParameter("@Name", volume.Name),
				new SqlParameter("@ServiceID", volume.ServiceId),
				new SqlParameter("@Path", volume.Path),
				new SqlParameter("@DriveLetter", volume.DriveLetter),
				new SqlParameter("@FileServer", volume.FileServer),
				new SqlParameter("@FileSystem", volume.FileSystem),
				new SqlParameter("@SizeBytesPerformance", volume.SizeBytesPerformance),
				new SqlParameter("@SizeBytesCapacity", volume.SizeBytesCapacity));

			return Convert.ToInt32(outputParam.Value);
		}

		/// <summary>
		/// Only the name and the two size values are sent. The method returns the id it was given,
		/// not a value from the database.
		/// </summary>
		public static int UpdateStorageVolume(StorageVolume volume)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, "UpdateStorageVolume",
				new SqlParameter("@ID", volume.Id),
				new SqlParameter("@Name", volume.Name),
				new SqlParameter("@SizeBytesPerformance", volume.SizeBytesPerformance),
				new SqlParameter("@SizeBytesCapacity", volume.SizeBytesCapacity));

			return volume.Id;
		}

		/// <summary>
		/// Selects StorageSpaces rows whose VolumeId equals the given id and returns true if at
		/// least one exists.
		/// </summary>
		public static bool AnyStorageSpaceByVolumeId(int id)
		{
			return new SqlCommandBuilder().AddObject(new { VolumeId = id })
				.GetSelectCommand("StorageSpaces", "VolumeId")
				.Any(ConnectionString);
		}

		public static void RemoveStorageVolume(int id)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, "RemoveStorageVolume",
				new SqlParameter("@ID", id));
		}
		#endregion

		/// <summary>
		/// Sets the UNC path of the storage space folder with the given id.
		/// </summary>
		public static void UpdateUncPath(int ssFolderId, string uncPath)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, "UpdateStorageSpaceFolderUncPath",
				new SqlParameter("@ID", ssFolderId),
				new SqlParameter("@UncPath", uncPath)
			);
		}
	}
}
