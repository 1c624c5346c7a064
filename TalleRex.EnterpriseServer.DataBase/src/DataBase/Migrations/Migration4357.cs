/*
 * Makes sure the DurationBefore and DurationAfter columns of CheckInHistory are INT. For each
 * column, a query on INFORMATION_SCHEMA runs the change only when the column exists with another
 * data type. A column that is already int, or is absent, is left alone.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4357, "#12577, [Checkin/out] Tracking History of CheckIn changes, Fix Duration Columns for >24 Hours")]
    public class Migration4357 : Migration
    {
        public override void Up()
        {
            // The type is changed by dropping the column and adding it back rather than by ALTER
            // COLUMN. Any stored values in that column are lost, and every existing row ends with
            // NULL there.
            this.Execute.Sql(@"
                IF EXISTS (
                    SELECT 1 
                    FROM INFORMATION_SCHEMA.COLUMNS 
                    WHERE TABLE_NAME = 'CheckInHistory' 
                      AND COLUMN_NAME = 'DurationBefore' 
                      AND DATA_TYPE <> 'int'
                )
                BEGIN
                    ALTER TABLE [CheckInHistory] DROP COLUMN [DurationBefore];
                    ALTER TABLE [CheckInHistory] ADD [DurationBefore] INT NULL;
                END

                IF EXISTS (
                    SELECT 1 
                    FROM INFORMATION_SCHEMA.COLUMNS 
                    WHERE TABLE_NAME = 'CheckInHistory' 
                      AND COLUMN_NAME = 'DurationAfter' 
                      AND DATA_TYPE <> 'int'
                )
                BEGIN
                    ALTER TABLE [CheckInHistory] DROP COLUMN [DurationAfter];
                    ALTER TABLE [CheckInHistory] ADD [DurationAfter] INT NULL;
                END
            ");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
