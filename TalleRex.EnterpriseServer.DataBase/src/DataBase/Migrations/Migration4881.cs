using FluentMigrator;
using Microsoft.Data.SqlClient;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Add DeviceInfo.ConnectionType (derived connection type) and re-create the
    /// DeviceFull view with a denormalized ConnectionType column.
    ///
    /// The per-adapter ConnectionType already rides in DeviceInfo.SystemInfo (WI 13771),
    /// but DeviceFull exposed only aggregate signals, so the page-wide device list could
    /// not carry it. The agent reports ConnectionType in heartbeat, but the enterprise
    /// server also computes it: the adapter types are known at collection time, before
    /// the first heartbeat (registry LAN/WLAN aliasing in the agent still wins when
    /// supplied). Legacy SystemInfo blobs get a one-time decrypt-and-parse backfill.
    /// Fresh installs get the same SP/view from MS.sql; this migration covers existing
    /// installations.
    /// </summary>
    [Migration(4881, "#15338: Add DeviceInfo.ConnectionType (derived Wifi/Wired/Virtual) + DeviceFull view")]
    public class Migration4881 : Migration
    {
        /// <summary>
        /// The column is added in its own batch before the view is altered, so that the view's
        /// DI.ConnectionType reference resolves.
        /// </summary>
        public override void Up()
        {
            // The backfill only touches rows where ConnectionType is NULL, Info is not NULL and
            // the device is not deleted, so a re-run skips rows that already have a value. The key
            // is opened before CYNEDEXDecryptBigString and closed afterwards.
            Execute.Sql(
@"
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'DeviceInfo') AND name = 'ConnectionType')
BEGIN
    ALTER TABLE [dbo].[DeviceInfo] ADD ConnectionType TINYINT NULL;
END
GO

ALTER VIEW [dbo].[DeviceFull]
AS
SELECT
	D.*,
	DU.ID as DeviceUserId,
	DU.Name as DeviceUser,
	DU.AccountID as CurrentUserId,
	CurrentUser = EA.DisplayName,
	UserItemID = EA.ItemID,
	DI.AgentVersion,
	DI.LowestDiskFreeSpace,
	DI.IsFirewallOptimal,
	DI.IsAntivirusOptimal,
	DI.IsOperationSystemMeetSla,
	DI.CriticalUpdatesEarliestDate,
	DI.HasOptionalUpdate,
	DI.HasFailedUpdates,
	DI.HasWuHealthError,
	DI.RebootPending,
	DI.AzureAdJoined,
	DI.ExternalIp,
	DI.ExternalIpV6,
	DI.OsCaption,
	DI.OsBuildNumber,
	DI.ScreenConnectId,
	DI.DexBand,
	DI.DexScoreOverall,
	DI.DexReasons,
	DI.DateOfLastWindowsUpdate,
	DI.ActualCloudUpdateMode,
	DI.ConnectionType
FROM Device D WITH (NOLOCK)
JOIN DeviceInfo DI WITH(NOLOCK) ON DI.Id = D.ID
JOIN ServiceItems SI ON SI.ItemID = D.ItemID
LEFT JOIN
(SELECT DU.*
	FROM DeviceUsers DU  WITH (NOLOCK)
	JOIN (SELECT DU.DeviceId, MAX(DU.LastHeartbeat) as LastHeartbeat
	FROM DeviceUsers DU WITH (NOLOCK)
	GROUP BY DeviceId) DUG
	ON DUG.DeviceId = DU.DeviceId AND DUG.LastHeartbeat = DU.LastHeartbeat
) DU ON D.ID = DU.DeviceId AND DU.LastHeartbeat >= D.LastHeartbeat
LEFT JOIN ExchangeAccounts EA  WITH(NOLOCK) on EA.AccountID = DU.AccountID
WHERE DI.Info IS NOT NULL OR DU.ID IS NOT NULL
GO

exec dbo.OpenCYNEDEXKey;
GO

;WITH Decrypted AS (
    SELECT DI.Id, dbo.CYNEDEXDecryptBigString(DI.Info) AS InfoJson
    FROM DeviceInfo DI
    JOIN Device D ON D.ID = DI.Id
    WHERE DI.ConnectionType IS NULL
      AND DI.Info IS NOT NULL
      AND D.Deleted = 0
),
Computed AS (
    SELECT
        d.Id,
        CASE
            WHEN EXISTS (
                SELECT 1 FROM OPENJSON(d.InfoJson, '$.SystemInfo.Network.Adapters')
                WITH (ConnectionType TINYINT '$.ConnectionType', MediaConnectState NVARCHAR(50) '$.MediaConnectState') a
                WHERE a.ConnectionType = 1 AND a.MediaConnectState IN ('Connected', 'Up')
            ) THEN 1 -- Wired
            WHEN EXISTS (
                SELECT 1 FROM OPENJSON(d.InfoJson, '$.SystemInfo.Network.Adapters')
                WITH (ConnectionType TINYINT '$.ConnectionType', MediaConnectState NVARCHAR(50) '$.MediaConnectState') a
                WHERE a.ConnectionType = 2 AND a.MediaConnectState IN ('Connected', 'Up')
            ) THEN 2 -- Wifi
            WHEN EXISTS (
                SELECT 1 FROM OPENJSON(d.InfoJson, '$.SystemInfo.Network.Adapters')
                WITH (ConnectionType TINYINT '$.ConnectionType') a
                WHERE a.ConnectionType = 3
            ) THEN 3 -- Virtual
            ELSE NULL
        END AS ComputedType
    FROM Decrypted d
)
UPDATE DI
SET DI.ConnectionType = c.ComputedType
FROM DeviceInfo DI
JOIN Computed c ON c.Id = DI.Id
WHERE c.ComputedType IS NOT NULL;
GO

exec dbo.CloseCYNEDEXKey;
GO
");
        }

        /// <summary>
        /// Down is empty, so the column, the altered view and the backfilled values stay after a
        /// rollback.
        /// </summary>
        public override void Down()
        {
        }
    }
}
