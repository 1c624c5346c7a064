/*
 * Redefines the GetDevice stored procedure so that the single device row found by @Id also returns
 * its AssetId and the linked asset's name. The procedure opens the CYNEDEX key before the
 * decrypting calls in its SELECT and closes it afterwards.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4603, "User Story 13508: [Assets] Auto Fill setting + create Asset from Device")]
    public class Migration4603 : Migration
    {
        public override void Up()
        {
            // The LEFT JOIN to AssetManagerAssets keeps devices with no AssetId and gives them a
            // null AssetName. Info is decrypted only when @WithInfo is 1 and is otherwise an empty
            // string. S1 takes the setting name from the type-wide setting (ItemId null) whenever
            // S finds none.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetDevice]	
(
	@Id INT,
	@WithInfo BIT
)
AS
BEGIN
EXEC OpenCYNEDEXKey

SELECT
	D.ID,
	D.[Guid],
	D.Name,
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
	Info = CASE WHEN @WithInfo = 1 THEN ISNULL(dbo.NewBigFieldDecrypt(DeviceInfo.Info), '') ELSE '' END,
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
	ISNULL(S.SettingName, S1.SettingName) as SettingName,
	D.ExcludeFromIntuneCompliance,
	D.ExclusionReason,
	D.ExclusionReasonUpdatedBy,
	D.ExclusionReasonUpdatedOn,
	u.FullName AS ExclusionReasonUpdatedByFullName,
	D.IpGeolocationDataId,
	SI.PackageId,
	D.AssetId,
	assets.Name as AssetName
FROM Device D with (NOLOCK)
JOIN ServiceItems SI ON SI.ItemID= D.ItemId
	LEFT JOIN DeviceInfo with (NOLOCK) ON DeviceInfo.Id = D.ID
	JOIN DeviceSettingsView DS on DS.ID = D.ID
	JOIN DeviceItemView DI on DI.ID = D.ID
	LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings) as S ON D.SettingId IS NOT NULL AND S.Id=D.SettingId OR D.SettingId IS NULL AND S.Type = D.DeviceType AND S.ItemId=D.ItemID
	LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings WHERE ItemId IS NULL) as S1 ON S1.Type = D.DeviceType
	LEFT JOIN UsersDecrypted u ON D.ExclusionReasonUpdatedBy = u.UserID
	LEFT JOIN AssetManagerAssets assets ON assets.Id = D.AssetId
WHERE D.ID = @Id

EXEC CloseCYNEDEXKey
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
