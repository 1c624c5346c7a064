/*
 * Adds three nullable lunch-range columns to SchedulingGroups through FluentMigrator's fluent API:
 * a start time and an end time as time values, and an interval in minutes as an integer.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4443, "#12851 [Settings > Policies > Scheduling groups Policy] Change settings")]
    public class Migration4443 : Migration
    {
        public override void Up()
        {
            // Each column is checked on its own, so a database that has some but not all of them
            // gets only the missing ones. Being nullable, they hold NULL in existing rows.
            if (!this.Schema.Table("SchedulingGroups").Column("LunchRangeStartTime").Exists())
				this.Alter.Table("SchedulingGroups").AddColumn("LunchRangeStartTime").AsTime().Nullable();

            if (!this.Schema.Table("SchedulingGroups").Column("LunchRangeEndTime").Exists())
                this.Alter.Table("SchedulingGroups").AddColumn("LunchRangeEndTime").AsTime().Nullable();

			if (!this.Schema.Table("SchedulingGroups").Column("LunchIntervalInMinutes").Exists())
				this.Alter.Table("SchedulingGroups").AddColumn("LunchIntervalInMinutes").AsInt32().Nullable();
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
