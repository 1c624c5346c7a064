/*
 * Adds scheduling diagnostic columns: a grab time on Schedule, and a heartbeat, a master flag and
 * a lease expiry on SchedulerInstances. Up and Down check each column through Schema before
 * altering it, so either can run against a database where some of the columns are already present
 * or absent.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4643, "[#13886] Add new columns to the Schedule and SchedulerInstances tables for improved scheduling diagnostics")]
    public class Migration4643 : Migration
    {
        public override void Up()
        {
            // Each check-and-add pair is independent, so a partly applied database gets only the
            // columns it lacks.
            if (!Schema.Table("Schedule").Column("ScheduleGrabbedAt").Exists())
            {
                // Nullable, so existing rows are left NULL rather than given a value.
                Alter.Table("Schedule").AddColumn("ScheduleGrabbedAt").AsDateTimeOffset().Nullable();
            }

            if (!Schema.Table("SchedulerInstances").Column("LastHeartbeat").Exists())
            {
                Alter.Table("SchedulerInstances").AddColumn("LastHeartbeat").AsDateTimeOffset().Nullable();
            }

            if (!Schema.Table("SchedulerInstances").Column("IsMaster").Exists())
            {
                // A NOT NULL column needs a default for existing rows. With false as the default,
                // every current instance starts as non-master, and any insert that omits IsMaster
                // also gets false.
                Alter.Table("SchedulerInstances").AddColumn("IsMaster").AsBoolean().NotNullable().WithDefaultValue(false);
            }

            if (!Schema.Table("SchedulerInstances").Column("MasterLeaseExpiry").Exists())
            {
                Alter.Table("SchedulerInstances").AddColumn("MasterLeaseExpiry").AsDateTimeOffset().Nullable();
            }
        }

        /// <summary>
        /// Drops each column that is still there, without checking whether this migration created
        /// it, so rolling back also removes columns added before it ran. A column that 4644's
        /// rollback has already dropped is skipped.
        /// </summary>
        public override void Down()
        {
            if (Schema.Table("Schedule").Column("ScheduleGrabbedAt").Exists())
            {
                Delete.Column("ScheduleGrabbedAt").FromTable("Schedule");
            }

            if (Schema.Table("SchedulerInstances").Column("LastHeartbeat").Exists())
            {
                Delete.Column("LastHeartbeat").FromTable("SchedulerInstances");
            }

            if (Schema.Table("SchedulerInstances").Column("IsMaster").Exists())
            {
                Delete.Column("IsMaster").FromTable("SchedulerInstances");
            }

            if (Schema.Table("SchedulerInstances").Column("MasterLeaseExpiry").Exists())
            {
                Delete.Column("MasterLeaseExpiry").FromTable("SchedulerInstances");
            }
        }
    }
}
