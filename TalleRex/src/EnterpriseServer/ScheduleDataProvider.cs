/*
 * Coordinates scheduler instances and schedule claiming through the database. An instance first
 * obtains its id from its machine name and service path, reusing an existing row or inserting one.
 * It then uses that id to claim due schedules with GrabNextSchedule and to give them up with
 * ReleaseSchedule. Each call uses its own short-lived connection.
 */
using System.Data;
using Microsoft.ApplicationBlocks.Data;
using System.Data.SqlClient;
using System;
using TalleRex.EnterpriseServer.Data;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Model.Api;

namespace TalleRex.EnterpriseServer
{
    public class ScheduleDataProvider : DataProviderBase<ScheduleDataProvider>
    {
        #region Instances

        /// <summary>
        /// Any positive id found by the lookup is reused, so an id of 0 or less counts as no
        /// existing row for this machine and path.
        /// </summary>
        public int GetSchedulerInstanceId(string machineName, string servicePath)
        {
            int id = FindSchedulerInstanceId(machineName, servicePath);

            if (id > 0)
            {
                return id;
            }
            // If the insert fails, usually because another process inserted the same pair at the
            // same time, the lookup is retried once; if it still finds no row, the insert error
            // is rethrown.
            try
            {
                // SelectScopeIdentity makes the insert return the new row's identity value, so no
                // second lookup is needed on success.
                return new SqlCommandBuilder(new { machineName, servicePath }).GetInsertCommand("SchedulerInstances", new[] { "Id" }).SelectScopeIdentity(SqlDbType.Int)
                    .ExecuteScalar<int>(ConnectionString);
            }
            catch
            {
                id = FindSchedulerInstanceId(machineName, servicePath);
                if (id > 0)
                {
                    return id;
                }
                throw;
            }
        }

        private int FindSchedulerInstanceId(string machineName, string servicePath)
        {
            return new SqlCommandBuilder(new { machineName, servicePath }).GetCommand("SELECT TOP 1 Id FROM SchedulerInstances WHERE MachineName=@machineName AND ServicePath=@servicePath").ExecuteScalar<int>(ConnectionString);
        }
        #endregion

        #region Schedules
        /// <summary>
        /// Returns true when the procedure reports at least one affected row, which is read as this
        /// instance having claimed a schedule due at the given date.
        /// </summary>
        public bool GrabNextSchedule(int instanceId, DateTime date)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                var cmd = conn.CreateCommand();
                cmd.CommandText = "GrabNextSchedule";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@instanceId", instanceId);
                cmd.Parameters.AddWithValue("@date", date);

                return cmd.ExecuteNonQuery() > 0;
            }
        }

        /// <summary>
        /// Gives back whatever the procedure holds under this instance id, ignoring the affected
        /// row count.
        /// </summary>
        public void ReleaseSchedule(int instanceId)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();

                var cmd = conn.CreateCommand();
                cmd.CommandText = "ReleaseSchedule";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@instanceId", instanceId);

                cmd.ExecuteNonQuery();
            }
        }
        #endregion
    }
}
