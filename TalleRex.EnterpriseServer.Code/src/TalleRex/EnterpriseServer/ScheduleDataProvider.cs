/*
 * Coordinates scheduler processes through the SchedulerInstances table and two stored procedures.
 * A process first gets its instance id from GetSchedulerInstanceId, which looks up the machine
 * name and service path pair and inserts it when absent. That id is then passed to
 * GrabNextSchedule to claim work for a given time, and to ReleaseSchedule to give that work back.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.ApplicationBlocks.Data;
using TalleRex.Providers.Common;

namespace TalleRex.EnterpriseServer
{
	public class ScheduleDataProvider: DataProviderBase<ScheduleDataProvider>
	{
		#region Scheduler Instances

		/// <summary>
		/// Find-or-insert: an existing id above zero is returned directly; otherwise a row is
		/// inserted and its scope identity returned.
		/// </summary>
		public int GetSchedulerInstanceId(string machineName, string servicePath)
		{
			int id = FindSchedulerInstanceId(machineName, servicePath);
			if (id > 0) return id;

			// If the insert fails for any reason, a second lookup covers the case where another
			// process registered the same pair in the meantime. If that lookup still finds
			// nothing, the original exception is rethrown.
			try
			{
				SqlCommand insertCommand =
					new SqlCommandBuilder().AddObject(new { machineName, servicePath })
						.GetInsertCommand("SchedulerInstances", "Id")
						.SelectScopeIdentity(SqlDbType.Int);

				return insertCommand.ExecuteScalar<int>(ConnectionString);
			}
			catch
			{
				// possible concurrency issue
				// try to get instance id again
				id = FindSchedulerInstanceId(machineName, servicePath);
				if (id > 0) return id;
				throw;
			}
		}

		private int FindSchedulerInstanceId(string machineName, string servicePath)
		{
			return new SqlCommandBuilder().AddObject(new { machineName, servicePath })
				.GetCommand("SELECT TOP 1 Id FROM SchedulerInstances WHERE MachineName=@machineName AND ServicePath=@servicePath")
				.ExecuteScalar<int>(ConnectionString);
		}

		#endregion

		#region Schedule Grabbing

		/// <summary>
		/// Returns true when the stored procedure reports at least one affected row, which the
		/// caller reads as a schedule having been claimed.
		/// </summary>
		public bool GrabNextSchedule(int instanceId, DateTime date)
		{
			using (SqlConnection conn = new SqlConnection(ConnectionString))
			{
				conn.Open();

				SqlCommand cmd = conn.CreateCommand();
				cmd.CommandText = "GrabNextSchedule";
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.AddWithValue("@instanceId", instanceId);
				cmd.Parameters.AddWithValue("@date", date);

				return (cmd.ExecuteNonQuery() > 0);
			}
		}

		public void ReleaseSchedule(int instanceId)
		{
			using (SqlConnection conn = new SqlConnection(ConnectionString))
			{
				conn.Open();

				SqlCommand cmd = conn.CreateCommand();
				cmd.CommandText = "ReleaseSchedule";
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.AddWithValue("@instanceId", instanceId);

				cmd.ExecuteNonQuery();
			}
		}

		#endregion
	}
}
