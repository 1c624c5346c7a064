/*
 * Redefines GetDeviceByGuid to return one device row by Guid, with its service item package, agent
 * setting name and, on request, its decrypted info text.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.DataBase.Extensions;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4502L, "#13340: Split GetDeviceByGuid into several small methods-2")]
    public class Migration4502 : Migration
    {

        public override void Up()
        {
            // When @WithInfo is 1, OpenCYNEDEXKey runs before the select that calls
            // NewBigFieldDecrypt on DeviceInfo.Info, and CloseCYNEDEXKey runs after it. A null
            // result becomes an empty string, and otherwise Info is empty. SettingName comes from
            // the device's own SettingId; with no SettingId it comes from a setting of its type
            // and item, and failing that from an item-less setting of its type. The inner joins
            // drop devices that lack DeviceItemView or ServiceItems rows.
            Execute.Sql(@"  
ALTER PROCEDURE [dbo].[GetDeviceByGuid]	
(
	@DeviceGuid uniqueidentifier,
	@WithInfo BIT
)
AS
BEGIN
	IF (@WithInfo = 1)
	BEGIN 
		EXEC OpenCYNEDEXKey;
	END


	SELECT
		D.ID,
		D.[Guid],
		Name,
		FriendlyName,
		D.ItemID,
        SI.PackageID,
		UserItemID,
		LastHeartbeat,
		CurrentUser,
		CurrentUserId,
		Deleted,
		D.IsRemoteAd,
		D.IoTName,
		Info = CASE WHEN @WithInfo = 1 THEN ISNULL(dbo.NewBigFieldDecrypt(DeviceInfo.Info), '') ELSE '' END,
		OrganizationLocationId,
		D.DeviceType,
		D.SettingId,
		D.IntuneCompliantStatus,
		ISNULL(S.SettingName, S1.SettingName) as SettingName,
		D.ExcludeFromIntuneCompliance,
		D.ExclusionReason,
		D.ExclusionReasonUpdatedBy,
		D.ExclusionReasonUpdatedOn,
		D.IpGeolocationDataId,
		DeviceInfo.WindowsAutopilotState,
		D.UpdateInProcess
FROM Device D with (NOLOCK)
	LEFT JOIN DeviceInfo with (NOLOCK) ON DeviceInfo.Id = D.ID
	JOIN DeviceItemView DI ON DI.ID=D.ID
	INNER JOIN ServiceItems AS SI on SI.ItemID = D.ItemID
	LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings) as S ON D.SettingId IS NOT NULL AND S.Id=D.SettingId OR D.SettingId IS NULL AND S.Type = D.DeviceType AND S.ItemId=D.ItemID
	LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings WHERE ItemId IS NULL) as S1 ON S1.Type = D.DeviceType
	WHERE D.Guid = @DeviceGuid


	IF (@WithInfo = 1)
	BEGIN 
		EXEC CloseCYNEDEXKey;
	END


END
GO");
        }

        public override void Down()
        {
        }


    }
}
