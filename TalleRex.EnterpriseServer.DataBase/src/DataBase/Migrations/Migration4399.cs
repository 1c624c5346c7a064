/*
 * Adds a nullable CriticalityLevel int column to the machine table and rebuilds the last-seen view
 * over it, which keeps the newest row for each DeviceId.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4399, "#12806: [Scheduled Tasks  > Devices Report Scheduled Task] Add new columns and Tabs to Device Details page")]
    public class Migration4399 : Migration
    {
        public override void Up()
        {
            // The view is recreated after the column is added because SELECT d1.* is expanded when
            // the view is created. For each DeviceId the view keeps the MAX(LastSeen) row, or the
            // MAX(Id) row when no LastSeen is set. Rows that tie on the latest LastSeen all
            // appear.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'AzureDefenderMachine' AND COLUMN_NAME='CriticalityLevel')
BEGIN
	ALTER TABLE AzureDefenderMachine ADD CriticalityLevel int NULL;
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'V' AND name = 'AzureDefenderMachineDeviceLastSeen')
	DROP VIEW AzureDefenderMachineDeviceLastSeen
GO

CREATE VIEW AzureDefenderMachineDeviceLastSeen
as
SELECT d1.* 
FROM AzureDefenderMachine d1
JOIN (SELECT DeviceId, MAX(LastSeen) LastSeen, MAX(Id) as Id
FROM AzureDefenderMachine
WHERE DeviceId is not null
GROUP BY DeviceId) d2 ON d1.DeviceId = d2.DeviceId AND (d2.LastSeen IS NOT NULL AND d1.LastSeen = d2.LastSeen OR d2.LastSeen IS NULL AND d1.Id = d2.Id)
GO
");
        }

        public override void Down()
        { throw new NotImplementedException(); }
    }
}
