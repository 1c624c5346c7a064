using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Update GetDeviceByGuid Sql Stored Proc to Include "WindowsAutopilotState" from DeviceInfo table
    /// </summary>
    [Migration(4437, "#12937, [Device Settings] Add Device Setting to Enroll in Microsoft Autopilot")]
    public class Migration4437 : Migration
    {
        /// <summary>
        /// Replaces the whole procedure body, so every column and join already in GetDeviceByGuid
        /// must be restated here. WindowsAutopilotState comes through the LEFT JOIN on DeviceInfo
        /// and is NULL for devices with no DeviceInfo row.
        /// </summary>
        public override void Up()
        {
            // EXEC OpenCYNEDEXKey must run before the decrypt functions in the select list, and
            // CloseCYNEDEXKey after it. The INNER JOIN to ServiceItems drops any device whose ItemID
            // has no matching service item.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetDeviceByGuid]	
(
	@DeviceGuid uniqueidentifier,
	@WithInfo BIT
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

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
		u.FullName AS ExclusionReasonUpdatedByFullName,
		D.IpGeolocationDataId,
		DeviceInfo.WindowsAutopilotState
FROM Device D with (NOLOCK)
	LEFT JOIN DeviceInfo with (NOLOCK) ON DeviceInfo.Id = D.ID
	JOIN DeviceItemView DI ON DI.ID=D.ID
	LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings) as S ON D.SettingId IS NOT NULL AND S.Id=D.SettingId OR D.SettingId IS NULL AND S.Type = D.DeviceType AND S.ItemId=D.ItemID
	LEFT JOIN (SELECT Name as SettingName, Id, Type, ItemId FROM WinAgentSettings WHERE ItemId IS NULL) as S1 ON S1.Type = D.DeviceType
	LEFT JOIN UsersDecrypted u ON D.ExclusionReasonUpdatedBy = u.UserID
    INNER JOIN ServiceItems AS SI on SI.ItemID = D.ItemID
	WHERE D.Guid = @DeviceGuid

EXEC CloseCYNEDEXKey
END
");
        }

        /// <summary>
        /// Down always throws, so this migration cannot be rolled back.
        /// </summary>
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
