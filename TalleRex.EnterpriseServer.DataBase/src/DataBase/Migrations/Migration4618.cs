/*
 * Seeds the CheckInPolicy setting CheckInPolicyVacationScheduleType with 'V' for UserID 1. The IF
 * NOT EXISTS check on those same three keys keeps any value already stored and prevents a
 * duplicate row on a rerun.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4618, "[#13669] Add default value for Vacation Schedule Type ID in Check-In Policy")]
	public class Migration4618 : Migration
	{
		public override void Up()
		{
			Execute.Sql(@"-- Add default value 'V' for Vacation Schedule Type ID in Check-In Policy
-- This ensures PTO approval with ConnectWise integration works out of the box

IF NOT EXISTS(SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'CheckInPolicy' AND [PropertyName] = N'CheckInPolicyVacationScheduleType')
BEGIN
    INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, 'CheckInPolicy', N'CheckInPolicyVacationScheduleType', 'V');
END
GO");
		}

		public override void Down()
		{
		}
	}
}
