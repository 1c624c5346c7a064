/*
 * Converts the FromTime, ToTime, StartTime, LastRun and NextRun columns of Schedule from datetime
 * to nullable datetimeoffset, one column at a time. Each block first reads sys.columns and
 * sys.types and acts only while the column is still datetime, so a rerun leaves converted columns
 * alone. After the type change, every non-null value is labelled with the offset of the database
 * server's clock at run time. Down is empty.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations._2026
{
    [Migration(4714, "#14234. Fix Schedule table datetime columns not converted to datetimeoffset")]
    public class Migration4714 : Migration
    {
        public override void Up()
        {
            // TODATETIMEOFFSET keeps the stored clock time and attaches the given offset rather
            // than shifting the time. On a server at +02:00, a value of 09:00 becomes 09:00
            // +02:00. Every row gets the same offset, the one in effect when the script runs,
            // whatever time of year the stored value falls in.
            const string query = @"
IF EXISTS (
    SELECT 1 FROM sys.columns c
    JOIN sys.types t ON c.user_type_id = t.user_type_id
    WHERE c.object_id = OBJECT_ID(N'[dbo].[Schedule]')
      AND c.name = N'FromTime'
      AND t.name = N'datetime'
)
BEGIN
    ALTER TABLE [dbo].[Schedule] ALTER COLUMN [FromTime] DATETIMEOFFSET NULL
    UPDATE [dbo].[Schedule]
    SET [FromTime] = TODATETIMEOFFSET([FromTime], DATEPART(TZOFFSET, SYSDATETIMEOFFSET()))
    WHERE [FromTime] IS NOT NULL
END

IF EXISTS (
    SELECT 1 FROM sys.columns c
    JOIN sys.types t ON c.user_type_id = t.user_type_id
    WHERE c.object_id = OBJECT_ID(N'[dbo].[Schedule]')
      AND c.name = N'ToTime'
      AND t.name = N'datetime'
)
BEGIN
    ALTER TABLE [dbo].[Schedule] ALTER COLUMN [ToTime] DATETIMEOFFSET NULL
    UPDATE [dbo].[Schedule]
    SET [ToTime] = TODATETIMEOFFSET([ToTime], DATEPART(TZOFFSET, SYSDATETIMEOFFSET()))
    WHERE [ToTime] IS NOT NULL
END

IF EXISTS (
    SELECT 1 FROM sys.columns c
    JOIN sys.types t ON c.user_type_id = t.user_type_id
    WHERE c.object_id = OBJECT_ID(N'[dbo].[Schedule]')
      AND c.name = N'StartTime'
      AND t.name = N'datetime'
)
BEGIN
    ALTER TABLE [dbo].[Schedule] ALTER COLUMN [StartTime] DATETIMEOFFSET NULL
    UPDATE [dbo].[Schedule]
    SET [StartTime] = TODATETIMEOFFSET([StartTime], DATEPART(TZOFFSET, SYSDATETIMEOFFSET()))
    WHERE [StartTime] IS NOT NULL
END

IF EXISTS (
    SELECT 1 FROM sys.columns c
    JOIN sys.types t ON c.user_type_id = t.user_type_id
    WHERE c.object_id = OBJECT_ID(N'[dbo].[Schedule]')
      AND c.name = N'LastRun'
      AND t.name = N'datetime'
)
BEGIN
    ALTER TABLE [dbo].[Schedule] ALTER COLUMN [LastRun] DATETIMEOFFSET NULL
    UPDATE [dbo].[Schedule]
    SET [LastRun] = TODATETIMEOFFSET([LastRun], DATEPART(TZOFFSET, SYSDATETIMEOFFSET()))
    WHERE [LastRun] IS NOT NULL
END

IF EXISTS (
    SELECT 1 FROM sys.columns c
    JOIN sys.types t ON c.user_type_id = t.user_type_id
    WHERE c.object_id = OBJECT_ID(N'[dbo].[Schedule]')
      AND c.name = N'NextRun'
      AND t.name = N'datetime'
)
BEGIN
    ALTER TABLE [dbo].[Schedule] ALTER COLUMN [NextRun] DATETIMEOFFSET NULL
    UPDATE [dbo].[Schedule]
    SET [NextRun] = TODATETIMEOFFSET([NextRun], DATEPART(TZOFFSET, SYSDATETIMEOFFSET()))
    WHERE [NextRun] IS NOT NULL
END
";
            Execute.Sql(query);
        }

        public override void Down()
        {
        }
    }
}
