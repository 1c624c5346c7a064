/*
 * Redefines GetDeviceByGuid, which returns the row for one device Guid, so that it includes the
 * PackageID of the device's service item, all sent in a single Execute.Sql call.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4197, "#10464: On New Installation - Create/Set Device Local Admin Using Device Settings Parameters")]
    public class Migration4197 : Migration
    {
        public override void Up()
        {
            // Because the join to ServiceItems is an inner join, a device whose ItemID has no
            // service item returns no row at all. Info is decrypted only when @WithInfo is 1 and
            // is otherwise an empty string. In join S, AND binds before OR, so an explicit
            // SettingId matches by Id, and a NULL SettingId matches by type and item. S1 supplies
            // a global setting (ItemId NULL) of the same type as the fallback SettingName.
            // Settings keeps the stored value when decryption yields NULL.
            Execute.Sql(@"ALTER PROCEDURE [dbo].[GetDeviceByGuid]	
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
        SI.PackageID,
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
		ISNULL(S.SettingName, S1.SettingName) as SettingName,
		D.ExcludeFromIntuneCompliance,
		D.ExclusionReason,
		D.ExclusionReasonUpdatedBy,
		D.ExclusionReasonUpdatedOn,
		u.FullName AS ExclusionReasonUpdatedByFullName,
		D.IpGeolocationDataId
	FROM Device D
	JOIN DeviceItemView DI ON DI.ID=D.ID
	LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings) as S ON D.SettingId IS NOT NULL AND S.Id=D.SettingId OR D.SettingId IS NULL AND S.Type = D.DeviceType AND S.ItemId=D.ItemID
	LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings WHERE ItemId IS NULL) as S1 ON S1.Type = D.DeviceType
	LEFT JOIN UsersDecrypted u ON D.ExclusionReasonUpdatedBy = u.UserID
    INNER JOIN ServiceItems AS SI on SI.ItemID = D.ItemID
	WHERE Guid = @DeviceGuid

EXEC CloseCYNEDEXKey
END
GO");
        }

        public override void Down()
        {
        }
    }
}
