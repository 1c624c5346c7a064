/*
 * Adds a nullable MaxAppointmentsPerDayPercent integer column to SchedulingGroups, and Down leaves
 * it in place.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Migration number 4648
    /// </summary>
    [Migration(4648, "Add MaxAppointmentsPerDayPercent column to SchedulingGroups")]
    public class Migration4648 : Migration
    {
        /// <summary>
        /// Migrate Up
        /// </summary>
        public override void Up()
        {
            // The information_schema check skips the ALTER when the column already exists. Because
            // the column allows nulls, existing rows get NULL.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'MaxAppointmentsPerDayPercent')
BEGIN
    ALTER TABLE SchedulingGroups ADD MaxAppointmentsPerDayPercent INT NULL
END
GO
");
        }

        /// <summary>
        /// Migrate Down
        /// </summary>
        public override void Down()
        {
        }
    }
}
