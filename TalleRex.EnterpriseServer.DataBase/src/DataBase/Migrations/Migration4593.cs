/*
 * Adds two nullable columns to PtoRequests: an integer ConnectWiseScheduleEntryId and a
 * ConnectWiseTimeEntryIds string of up to 500 characters. Each column is added only when it is
 * missing, so reruns succeed.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4593, "[#13610] Add ConnectWise fields to PtoRequests table for CW calendar and time entry integration")]
    public class Migration4593 : Migration
    {
        public override void Up()
        {
            // Add ConnectWiseScheduleEntryId column if it doesn't exist
            if (!Schema.Table("PtoRequests").Column("ConnectWiseScheduleEntryId").Exists())
            {
                // Each column has its own existence check, so a table that already has one of them
                // gets only the other.
                Alter.Table("PtoRequests")
                    .AddColumn("ConnectWiseScheduleEntryId").AsInt32().Nullable();
            }

            // Add ConnectWiseTimeEntryIds column if it doesn't exist
            if (!Schema.Table("PtoRequests").Column("ConnectWiseTimeEntryIds").Exists())
            {
                Alter.Table("PtoRequests")
                    .AddColumn("ConnectWiseTimeEntryIds").AsString(500).Nullable();
            }
        }

        public override void Down()
        {
        }
    }
}
