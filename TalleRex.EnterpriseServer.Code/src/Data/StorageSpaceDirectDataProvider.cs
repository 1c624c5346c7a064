using System;
using System.Data;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using TalleRex.EnterpriseServer.Base.StorageSpaces;

namespace TalleRex.EnterpriseServer.Code.Data
{
	/// <summary>
	/// Storage volumes of storage-space-direct services, through the same procedures as the old
	/// layer's static StorageSpaceDirectDataProvider, as the instance the new layer's
	/// StorageSpaceDirectController takes (ServiceCollectionHelper registers it).
	/// </summary>
	public class StorageSpaceDirectDataProvider : DataProviderBase
	{
		public StorageSpaceDirectDataProvider(IConfiguration configuration) : base(configuration)
		{
		}

		/// <summary>Two tables: the count, then the page of volumes.</summary>
		public DataSet GetStorageVolumesPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
		{
			return SqlHelper.ExecuteDataset(ConnectionString, CommandType.StoredProcedure, "GetStorageVolumesPaged",
				new SqlParameter("@FilterColumn", VerifyColumnName(filterColumn)),
				new SqlParameter("@FilterValue", VerifyColumnValue(filterValue)),
				new SqlParameter("@SortColumn", VerifyColumnName(sortColumn)),
				new SqlParameter("@StartRow", startRow),
				new SqlParameter("@MaximumRows", maximumRows));
		}

		public IDataReader GetStorageVolumeById(int id)
		{
			return SqlHelper.ExecuteReader(ConnectionString, CommandType.StoredProcedure, "GetStorageVolumeById",
				new SqlParameter("@ID", id));
		}

		public int InsertStorageVolume(StorageVolume volume)
		{
			var outputParam = new SqlParameter("@ID", SqlDbType.Int) { Direction = ParameterDirection.Output };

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

		/// <summary>Changes the name and the two sizes; returns the volume's id.</summary>
		public int UpdateStorageVolume(StorageVolume volume)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, "UpdateStorageVolume",
				new SqlParameter("@ID", volume.Id),
				new SqlParameter("@Name", volume.Name),
				new SqlParameter("@SizeBytesPerformance", volume.SizeBytesPerformance),
				new SqlParameter("@SizeBytesCapacity", volume.SizeBytesCapacity));

			return volume.Id;
		}

		/// <summary>True when a storage space lies on the volume.</summary>
		public bool AnyStorageSpaceByVolumeId(int id)
		{
			return new SqlCommandBuilder().AddObject(new { VolumeId = id })
				.GetSelectCommand("StorageSpaces", "VolumeId")
				.Any(ConnectionString);
		}

		public void RemoveStorageVolume(int id)
		{
			SqlHelper.ExecuteNonQuery(ConnectionString, CommandType.StoredProcedure, "RemoveStorageVolume",
				new SqlParameter("@ID", id));
		}
	}
}
