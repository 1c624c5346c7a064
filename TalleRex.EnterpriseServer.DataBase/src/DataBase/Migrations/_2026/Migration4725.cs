/*
 * Changes DeviceDexEvents.Source from text to INT and adds a nullable Level column. Each step is
 * guarded, so a second run skips work that is already done.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations._2026
{
    [Migration(4725, "#14251 Change DeviceDexEvents.Source from nvarchar to int (enum), add Level column")]
    public class Migration4725 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // The conversion runs only while Source is still nvarchar (system_type_id 231).
            // 'Windows Event Log' and any other non-numeric text both become '1' before ALTER
            // COLUMN. A numeric string keeps its value, so '3' becomes 3. Existing rows get NULL
            // for Level.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID('DeviceDexEvents') AND name = 'Source' AND system_type_id = 231)
BEGIN
    -- Convert existing string values to int: 'Windows Event Log' = 1
    UPDATE [dbo].[DeviceDexEvents] SET [Source] = '1' WHERE [Source] = 'Windows Event Log'
    UPDATE [dbo].[DeviceDexEvents] SET [Source] = '1' WHERE ISNUMERIC([Source]) = 0

    ALTER TABLE [dbo].[DeviceDexEvents] ALTER COLUMN [Source] INT NOT NULL
END
GO

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID('DeviceDexEvents') AND name = 'Level')
BEGIN
    ALTER TABLE [dbo].[DeviceDexEvents] ADD [Level] INT NULL
END
GO
");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
