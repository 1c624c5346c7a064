/*
 * Redefines the GetDeviceByGuid stored procedure so that it returns the row for one device, looked
 * up by Guid, with its package, its decrypted fields and the name of the agent setting that
 * applies to it. Up runs the ALTER as raw SQL, so the procedure must already exist.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.DataBase.Extensions;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Migration number 4501 runs before 4502, which alters this same procedure again, so the body
    /// from 4502 is the one that stays in effect.
    /// </summary>
    [Migration(4501L, "#13340: Split GetDeviceByGuid into several small methods")]

    public class Migration4501 : Migration
    {

        public override void Up()
        {
            // The key is opened before the select because ApiKey, Info and Settings are decrypted
            // here, and closed afterwards.
            Execute.Sql(@"  
ALTER PROCEDURE [dbo].[GetDeviceByGuid]	
(
	@DeviceGuid uniqueidentifier,
	@WithInfo BIT
)
AS
BEGIN
	EXEC OpenCYNEDEXKey;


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
		ApiKey = dbo.NewFieldDecrypt(D.ApiKey),
		D.IsRemoteAd,
		D.IoTName,
		Info = CASE WHEN @WithInfo = 1 THEN ISNULL(dbo.NewBigFieldDecrypt(DeviceInfo.Info), '') ELSE '' END,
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
		D.IpGeolocationDataId,
		DeviceInfo.WindowsAutopilotState
FROM Device D with (NOLOCK)
	LEFT JOIN DeviceInfo with (NOLOCK) ON DeviceInfo.Id = D.ID
	JOIN DeviceItemView DI ON DI.ID=D.ID
	INNER JOIN ServiceItems AS SI on SI.ItemID = D.ItemID
	LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings) as S ON D.SettingId IS NOT NULL AND S.Id=D.SettingId OR D.SettingId IS NULL AND S.Type = D.DeviceType AND S.ItemId=D.ItemID
	LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings WHERE ItemId IS NULL) as S1 ON S1.Type = D.DeviceType
	WHERE D.Guid = @DeviceGuid


	EXEC CloseCYNEDEXKey;


END
GO");
        }

        /// <summary>
        /// Down is empty, so rolling back keeps this procedure body.
        /// </summary>
        public override void Down()
        {
        }


    }
}
