/*
 * Recreates GetDevice and GetDeviceByGuid, which return one device by integer id or by Guid. The
 * row includes decrypted ApiKey and Settings, Info on request, and the name of the agent setting
 * that applies to the device. GetDevice also joins DeviceSettingsView for the AdSync and Veeam
 * columns and returns UpdateInProcess.
 */
using FluentMigrator;
using FluentMigrator.Runner.Processors.SqlServer;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2157, "#1352 ScreenConnect - categories")]
    public class Migration2157 : Migration
    {
        public override void Up()
        {
            // Info is decrypted only when @WithInfo is 1 and is '' otherwise. Settings falls back
            // to the stored value when decryption yields NULL. Because AND binds tighter than OR,
            // S matches by SettingId when the device has one, and otherwise by device type and
            // ItemID. S1 holds type-wide settings whose ItemId is NULL, and ISNULL uses it only
            // when S finds no name. All decrypt calls sit between OpenCYNEDEXKey and
            // CloseCYNEDEXKey.
            this.Execute.Sql(
	@"	
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDevice')
	DROP PROCEDURE GetDevice
GO
CREATE PROCEDURE [dbo].[GetDevice]	
(
	@Id INT,
	@WithInfo BIT
)
AS
BEGIN
EXEC OpenCYNEDEXKey

SELECT
	D.ID,
	[Guid],
	Name,
	FriendlyName,
	D.ItemID,
	UserItemID,
	LastHeartbeat,
	CurrentUser,
	CurrentUserId,
	Deleted,
	ApiKey = dbo.NewFieldDecrypt(D.ApiKey),
	D.IsRemoteAd,
	D.IoTName,
	Info = CASE WHEN @WithInfo = 1 THEN ISNULL(dbo.NewBigFieldDecrypt(Info), '') ELSE '' END,
	DS.AdSyncEnabled,
	DS.VeeamEnabled,
	OrganizationLocationId,
	DS.VeeamLastConnectResult,
	DS.VeeamLastConnectMessage,
	D.DeviceType,
	D.SettingId,
	Settings=ISNULL(dbo.CYNEDEXDecryptString(D.Settings),D.Settings),
	D.UpdateInProcess,
	D.IntuneCompliantStatus,
	ISNULL(S.SettingName, S1.SettingName) as SettingName
FROM Device D with (NOLOCK)
	JOIN DeviceSettingsView DS on DS.ID = D.ID
	JOIN DeviceItemView DI on DI.ID = D.ID
	LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings) as S ON D.SettingId IS NOT NULL AND S.Id=D.SettingId OR D.SettingId IS NULL AND S.Type = D.DeviceType AND S.ItemId=D.ItemID
LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings WHERE ItemId IS NULL) as S1 ON S1.Type = D.DeviceType

	WHERE D.ID = @Id

EXEC CloseCYNEDEXKey
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetDeviceByGuid')
DROP PROCEDURE GetDeviceByGuid
GO
CREATE PROCEDURE [dbo].[GetDeviceByGuid]	
(
	@DeviceGuid uniqueidentifier,
	@WithInfo BIT
)
AS
BEGIN
EXEC OpenCYNEDEXKey

SELECT
D.ID,
[Guid],
Name,
FriendlyName,
D.ItemID,
UserItemID,
LastHeartbeat,
CurrentUser,
CurrentUserId,
Deleted,
ApiKey = dbo.NewFieldDecrypt(D.ApiKey),
D.IsRemoteAd,
D.IoTName,
Info = CASE WHEN @WithInfo = 1 THEN ISNULL(dbo.NewBigFieldDecrypt(Info), '') ELSE '' END,
OrganizationLocationId,
D.DeviceType,
D.SettingId,
Settings=ISNULL(dbo.CYNEDEXDecryptString(D.Settings),D.Settings),
D.IntuneCompliantStatus,
ISNULL(S.SettingName, S1.SettingName) as SettingName
FROM Device D with (NOLOCK)
JOIN DeviceItemView DI ON DI.ID=D.ID
LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings) as S ON D.SettingId IS NOT NULL AND S.Id=D.SettingId OR D.SettingId IS NULL AND S.Type = D.DeviceType AND S.ItemId=D.ItemID
LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings WHERE ItemId IS NULL) as S1 ON S1.Type = D.DeviceType
where Guid = @DeviceGuid

EXEC CloseCYNEDEXKey
END
GO
"
);
        }

        /// <summary>
        /// Down is empty, so rollback keeps both new procedure bodies.
        /// </summary>
        public override void Down()
        {
        }
    }
}
