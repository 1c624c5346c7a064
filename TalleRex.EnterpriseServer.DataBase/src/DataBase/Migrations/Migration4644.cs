/*
 * Adds diagnostic columns to Schedule and SchedulerInstances: a grab timestamp, a heartbeat, a
 * master flag and a lease expiry. Each add is guarded by an existence check, and the rollback
 * drops all four with no such check.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator orders migrations by this number, so this one runs after 4643 and is rolled
    /// back before it.
    /// </summary>
    [Migration(4644, "[#13886] Add new columns to the Schedule and SchedulerInstances tables for improved scheduling diagnostics")]
    public class Migration4644 : Migration
    {
        /// <summary>
        /// Repeats 4643 with the same guards, so on a database that already ran 4643 this adds
        /// nothing.
        /// </summary>
        public override void Up()
        {
            if (!Schema.Table("Schedule").Column("ScheduleGrabbedAt").Exists())
            {
                Alter.Table("Schedule").AddColumn("ScheduleGrabbedAt").AsDateTimeOffset().Nullable();
            }

            if (!Schema.Table("SchedulerInstances").Column("LastHeartbeat").Exists())
            {
                Alter.Table("SchedulerInstances").AddColumn("LastHeartbeat").AsDateTimeOffset().Nullable();
            }

            if (!Schema.Table("SchedulerInstances").Column("IsMaster").Exists())
            {
                // Existing instance rows all receive false, since the NOT NULL column cannot be
                // added without a value.
                Alter.Table("SchedulerInstances").AddColumn("IsMaster").AsBoolean().NotNullable().WithDefaultValue(false);
            }

            if (!Schema.Table("SchedulerInstances").Column("MasterLeaseExpiry").Exists())
            {
                Alter.Table("SchedulerInstances").AddColumn("MasterLeaseExpiry").AsDateTimeOffset().Nullable();
            }
        }

        /// <summary>
        /// Drops the same columns as 4643's rollback, which then skips the columns already gone.
        /// </summary>
        public override void Down()
        {
            // These drops have no existence check, so each column must be present when rollback
            // runs, which 4643's earlier Up provides.
            Delete.Column("ScheduleGrabbedAt").FromTable("Schedule");
            Delete.Column("LastHeartbeat").FromTable("SchedulerInstances");
            Delete.Column("IsMaster").FromTable("SchedulerInstances");
            Delete.Column("MasterLeaseExpiry").FromTable("SchedulerInstances");
        }
    }
}
