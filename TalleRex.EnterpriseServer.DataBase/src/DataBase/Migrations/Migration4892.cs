/*
 * Builds a catalog of OS build families with end-of-servicing dates for each edition track, then
 * recomputes DeviceInfo.IsOperationSystemMeetSla from it. The batches run in order: create
 * OperationSystemFamilies, make sure Windows Server 2025 is in OperationSystems, seed families by
 * OS name, register the refresh task, schedule it daily, and recompute the flag. The OS insert
 * must come before the seed, because families join to OperationSystems by name and any name
 * missing from the catalog silently drops its rows.
 */
using FluentMigrator;
using System;
using TalleRex.EnterpriseServer;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies this after 4891 and before 4893, which drops the table these families
    /// replace.
    /// </summary>
    [Migration(4892, "#15648: OS servicing status from Microsoft lifecycle dates + daily refresh task")]
    public class Migration4892 : Migration
    {
        /// <summary>
        /// Each step is guarded, so a rerun adds only what is missing, and existing family rows
        /// keep their dates. The schedule interval of 86400 seconds is 24 hours. NextRun is
        /// tomorrow at 03:00 server local time, taken from GETDATE, so a run at 14:00 sets the next
        /// day at 03:00. A device whose caption matches no catalog name, or whose OS has no family
        /// rows, gets 0.
        /// </summary>
        public override void Up()
        {
            // The recompute takes the major build from the text before the first dot and picks the
            // longest catalog name found in the lower-cased caption, with ties going to the lower
            // Id. It then picks the end date by edition, in the order LTSC/LTSB,
            // Enterprise/Education, consumer, using COALESCE to fall back to the other columns.
            // For example, 'windows 11 enterprise' with build '22631.4317' uses the Enterprise
            // date of 23H2 and gets 1 while today's UTC date is on or before that date. An
            // unlisted build gets 1 only if it is above the highest known major: for Windows 11,
            // 29000 gets 1 and 22500 gets 0.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'OperationSystemFamilies')
BEGIN
    CREATE TABLE [dbo].[OperationSystemFamilies] (
        [Id]                        INT IDENTITY(1,1) NOT NULL,
        [OperationSystemId]         INT              NOT NULL,
        [Major]                     INT              NOT NULL,
        [DisplayVersion]            NVARCHAR(32)     NULL,
        [EndOfServicingConsumer]    DATE             NULL,
        [EndOfServicingEnterprise]  DATE             NULL,
        [EndOfServicingLtsc]        DATE             NULL,
        CONSTRAINT [PK_OperationSystemFamilies] PRIMARY KEY CLUSTERED ([Id] ASC),
        CONSTRAINT [FK_OperationSystemFamilies_OperationSystems] FOREIGN KEY ([OperationSystemId])
            REFERENCES [dbo].[OperationSystems] ([Id]) ON DELETE CASCADE,
        CONSTRAINT [UQ_OperationSystemFamilies_Os_Major] UNIQUE ([OperationSystemId], [Major])
    );
END
GO

-- Windows Server 2025 is not in the OS catalog at all, so its devices match nothing and read as End of
-- Servicing - 5 of them in production when this was written. Add the product before seeding families.
IF NOT EXISTS (SELECT 1 FROM dbo.OperationSystems WHERE Name = N'Windows Server 2025')
    INSERT INTO dbo.OperationSystems (Name) VALUES (N'Windows Server 2025');
GO

-- One statement per family. Keyed on the OS name rather than its Id so the seed does not depend on the
-- identity values Migration4025 happened to produce.
DECLARE @rows TABLE (OsName NVARCHAR(256), Major INT, DisplayVersion NVARCHAR(32), Consumer DATE, Enterprise DATE, Ltsc DATE);
INSERT INTO @rows VALUES
    -- Windows 11: Home/Pro 24 months, Enterprise/Education 36 months from release.
    (N'Windows 11', 22000, N'21H2', '2023-10-10', '2024-10-08', NULL),
    (N'Windows 11', 22621, N'22H2', '2024-10-08', '2025-10-14', NULL),
    (N'Windows 11', 22631, N'23H2', '2025-11-11', '2026-11-10', NULL),
    (N'Windows 11', 26100, N'24H2', '2026-10-13', '2027-10-12', '2029-10-09'),   -- LTSC 2024 mainstream end
    (N'Windows 11', 26200, N'25H2', '2027-10-12', '2028-10-10', NULL),
    (N'Windows 11', 28000, N'26H1', '2028-03-14', '2029-03-13', NULL),
    -- Windows 10. GA editions all ended 2025-10-14 or earlier; LTSB/LTSC editions run on.
    (N'Windows 10', 10240, N'1507', '2017-05-09', '2017-05-09', '2025-10-14'),   -- Enterprise 2015 LTSB
    (N'Windows 10', 14393, N'1607', '2018-04-10', '2019-04-09', '2026-10-13'),   -- Enterprise 2016 LTSB
    (N'Windows 10', 17763, N'1809', '2020-11-10', '2021-05-11', '2029-01-09'),   -- Enterprise LTSC 2019
    (N'Windows 10', 19044, N'21H2', '2023-06-13', '2024-06-11', '2027-01-12'),   -- Enterprise LTSC 2021
    (N'Windows 10', 19045, N'22H2', '2025-10-14', '2025-10-14', NULL),
    -- Windows Server: extended support end.
    (N'Windows Server 2022', 20348, N'2022', '2031-10-14', '2031-10-14', '2031-10-14'),
    (N'Windows Server 2019', 17763, N'2019', '2029-01-09', '2029-01-09', '2029-01-09'),
    (N'Windows Server 2016', 14393, N'2016', '2027-01-12', '2027-01-12', '2027-01-12'),
    (N'Windows Server 2025', 26100, N'2025', '2034-11-14', '2034-11-14', '2034-11-14');

INSERT INTO [dbo].[OperationSystemFamilies] (OperationSystemId, Major, DisplayVersion, EndOfServicingConsumer, EndOfServicingEnterprise, EndOfServicingLtsc)
SELECT os.Id, r.Major, r.DisplayVersion, r.Consumer, r.Enterprise, r.Ltsc
FROM @rows r
JOIN [dbo].[OperationSystems] os ON os.Name = r.OsName
WHERE NOT EXISTS (SELECT 1 FROM [dbo].[OperationSystemFamilies] f WHERE f.OperationSystemId = os.Id AND f.Major = r.Major);
GO

IF NOT EXISTS (SELECT * FROM dbo.ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_OS_SERVICING_STATUS_REFRESH')
BEGIN
    INSERT INTO dbo.ScheduleTasks (TaskID, TaskType, RoleID)
    VALUES ('SCHEDULE_TASK_OS_SERVICING_STATUS_REFRESH', 'TalleRex.EnterpriseServer.Code.SchedulerTasks.OsServicingStatusRefreshTask, TalleRex.EnterpriseServer.Code', 1);

    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_OS_SERVICING_STATUS_REFRESH', 'DEFAULT_SCHEDULE_VALUE', 'String', 'Daily', 1);

    INSERT INTO dbo.ScheduleTaskParameters (TaskID, ParameterID, DataTypeID, DefaultValue, ParameterOrder)
    VALUES ('SCHEDULE_TASK_OS_SERVICING_STATUS_REFRESH', 'DEFAULT_INERVAL_VALUE', 'Integer', '86400', 2);
END
GO

-- Schedule it. Daily at 03:00 local; first run tomorrow. Guarded so an existing schedule is left alone.
IF NOT EXISTS (SELECT * FROM dbo.Schedule WHERE TaskID = 'SCHEDULE_TASK_OS_SERVICING_STATUS_REFRESH')
BEGIN
    INSERT INTO dbo.Schedule (
        TaskID, PackageID, ScheduleName, ScheduleTypeID,
        Interval, StartTime, LastRun, NextRun, Enabled, PriorityID,
        HistoriesNumber, MaxExecutionTime, MonthDay
    ) VALUES (
        'SCHEDULE_TASK_OS_SERVICING_STATUS_REFRESH',
        1,
        'Devices: Refresh OS Servicing Status',
        'Daily',
        86400,
        '03:00:00',
        NULL,
        DATEADD(HOUR, 3, CAST(DATEADD(DAY, 1, CAST(GETDATE() AS date)) AS datetime)),
        1,
        'Normal',
        10,
        600,
        0
    );
END
GO

-- Seed the stored flag now, with the same rule the service applies (OsServicingPolicy.MeetsServicing).
-- Rows with no OS caption or build are left as they are, exactly as the service's refresh skips them.
;WITH dev AS (
    SELECT di.Id,
           di.IsOperationSystemMeetSla,
           LOWER(di.OsCaption) AS Caption,
           TRY_CONVERT(int, LEFT(di.OsBuildNumber, CHARINDEX('.', di.OsBuildNumber) - 1)) AS Major
    FROM dbo.DeviceInfo di
    WHERE di.OsCaption IS NOT NULL AND di.OsCaption <> ''
      AND di.OsBuildNumber IS NOT NULL AND di.OsBuildNumber LIKE '%.%'
),
osmatch AS (
    -- The catalog name contained in the caption, longest name first so a more specific one wins.
    SELECT d.Id, os.Id AS OsId,
           ROW_NUMBER() OVER (PARTITION BY d.Id ORDER BY LEN(os.Name) DESC, os.Id) AS rn
    FROM dev d
    JOIN dbo.OperationSystems os ON d.Caption LIKE '%' + LOWER(os.Name) + '%'
),
picked AS (
    SELECT d.Id, d.IsOperationSystemMeetSla, d.Caption, d.Major, o.OsId,
           CASE
               WHEN d.Caption LIKE '%ltsc%' OR d.Caption LIKE '%ltsb%'
                   THEN COALESCE(f.EndOfServicingLtsc, f.EndOfServicingEnterprise, f.EndOfServicingConsumer)
               WHEN d.Caption LIKE '%enterprise%' OR d.Caption LIKE '%education%'
                   THEN COALESCE(f.EndOfServicingEnterprise, f.EndOfServicingLtsc, f.EndOfServicingConsumer)
               ELSE COALESCE(f.EndOfServicingConsumer, f.EndOfServicingEnterprise, f.EndOfServicingLtsc)
           END AS EndOfServicing,
           (SELECT MAX(x.Major) FROM dbo.OperationSystemFamilies x WHERE x.OperationSystemId = o.OsId) AS MaxKnownMajor
    FROM dev d
    LEFT JOIN osmatch o ON o.Id = d.Id AND o.rn = 1
    LEFT JOIN dbo.OperationSystemFamilies f ON f.OperationSystemId = o.OsId AND f.Major = d.Major
),
evaluated AS (
    SELECT Id, IsOperationSystemMeetSla,
           CAST(CASE
               WHEN Major IS NULL OR OsId IS NULL OR MaxKnownMajor IS NULL THEN 0
               WHEN EndOfServicing IS NULL THEN CASE WHEN Major > MaxKnownMajor THEN 1 ELSE 0 END
               WHEN CAST(GETUTCDATE() AS date) <= EndOfServicing THEN 1
               ELSE 0
           END AS bit) AS Meets
    FROM picked
)
UPDATE di
SET di.IsOperationSystemMeetSla = e.Meets
FROM dbo.DeviceInfo di
JOIN evaluated e ON e.Id = di.Id
WHERE di.IsOperationSystemMeetSla <> e.Meets;
GO
");
        }

        /// <summary>
        /// Down removes the schedule, the parameters and the task registration, then drops the
        /// table. The Windows Server 2025 catalog row and the recomputed device flags stay as Up
        /// left them.
        /// </summary>
        public override void Down()
        {
            // Rows that name the task are deleted before the ScheduleTasks row itself, and the
            // table drop is guarded, so Down also runs when Up never created the table.
            Execute.Sql(@"
DELETE FROM dbo.Schedule WHERE TaskID = 'SCHEDULE_TASK_OS_SERVICING_STATUS_REFRESH';
DELETE FROM dbo.ScheduleTaskParameters WHERE TaskID = 'SCHEDULE_TASK_OS_SERVICING_STATUS_REFRESH';
DELETE FROM dbo.ScheduleTasks WHERE TaskID = 'SCHEDULE_TASK_OS_SERVICING_STATUS_REFRESH';
GO
IF EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'OperationSystemFamilies')
    DROP TABLE [dbo].[OperationSystemFamilies];
GO
");
        }
    }
}
