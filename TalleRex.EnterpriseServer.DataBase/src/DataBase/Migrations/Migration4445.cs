/*
 * Adds a nullable LockedDateTime datetime column to EmployeeLockedWeeks if it is missing; existing
 * rows get NULL.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Add LockedDateTime field to EmployeeLockedWeeks table
    /// </summary>
    [Migration(4445, "#13086. [Check-In] Add LockedDateTime field to EmployeeLockedWeeks table")]
    public class Migration4445 : Migration
    {
        public override void Up()
        {
            // The guard matches on table and column name only, in whatever schema the table is
            // found.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM [INFORMATION_SCHEMA].[COLUMNS] WHERE [TABLE_NAME] = 'EmployeeLockedWeeks' AND [COLUMN_NAME] = 'LockedDateTime')
BEGIN
    ALTER TABLE [dbo].[EmployeeLockedWeeks] 
    ADD [LockedDateTime] datetime NULL
END
GO");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
