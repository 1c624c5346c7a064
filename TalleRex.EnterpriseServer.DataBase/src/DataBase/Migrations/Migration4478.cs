/*
 * Adds a link table between notification groups and devices, built the same way as the schedule
 * link table from migration 4468.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4478, "#12557: [Notification Groups] Step 3. Add device alerts")]
    public class Migration4478 : Migration
    {
        public override void Up()
        {
            CreateNotificationGroupDevicesTable();
        }

        private void CreateNotificationGroupDevicesTable()
        {
            // The composite primary key lets each group-device pair appear only once. Both foreign
            // keys cascade, so deleting a device or a notification group removes its links. The
            // existence check makes a rerun skip creation.
            Execute.Sql($@"
IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'NotificationGroupDevices')
BEGIN
    CREATE TABLE [dbo].[NotificationGroupDevices] (
        [NotificationGroupId] INT NOT NULL,
        [DeviceId] INT NOT NULL,
        CONSTRAINT [PK_NotificationGroupDevices] PRIMARY KEY CLUSTERED 
	    (
		    [NotificationGroupId] ASC,
		    [DeviceId] ASC
	    ),
        FOREIGN KEY([NotificationGroupId]) REFERENCES [dbo].[NotificationGroups] ([Id]) ON DELETE CASCADE,
        FOREIGN KEY([DeviceId]) REFERENCES [dbo].[Device] ([ID]) ON DELETE CASCADE
    );
END
");
        }

        public override void Down()
        {
        }
    }
}
