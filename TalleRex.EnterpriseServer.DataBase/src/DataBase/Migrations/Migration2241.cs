/*
 * Migration 2241 recreates the DeviceLightHeartbeat procedure, which stamps the current server
 * time on a device and, when a user Guid is passed, on that device user, then makes Guid unique in
 * both tables.
 */
using System;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    using FluentMigrator;
    
    [Migration(2241, "#1833 LightHeartbeat and other scheduled tasks recycling")]
    public class Migration2241 : Migration
    {
        public override void Up()
        {
            // The procedure is dropped first so the CREATE succeeds where it already exists. The
            // unique constraints and indexes fail to apply if either table already holds duplicate
            // Guid values.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeviceLightHeartbeat')
DROP PROCEDURE DeviceLightHeartbeat
GO
CREATE PROCEDURE [dbo].[DeviceLightHeartbeat]
(
	@DeviceGuid UNIQUEIDENTIFIER,
	@UserGuid UNIQUEIDENTIFIER
)
AS
	UPDATE Device
	SET [LastHeartbeat] = GETDATE()
	WHERE [Guid] = @DeviceGuid;
	IF @UserGuid IS NOT NULL
	BEGIN 
		UPDATE DeviceUsers
		SET LastHeartbeat = GETDATE()
		WHERE 
			[Guid] = @UserGuid
	END
GO

ALTER TABLE [dbo].[Device] ADD CONSTRAINT UQ_Device_Guid UNIQUE(Guid);
GO
ALTER TABLE [dbo].[DeviceUsers] ADD CONSTRAINT UQ_DeviceUsers_Guid UNIQUE(Guid);
GO
CREATE UNIQUE INDEX IDX_Device_Guid ON Device (Guid ASC);
GO
CREATE UNIQUE INDEX IDX_DeviceUsers_Guid ON DeviceUsers (Guid ASC);
GO");
        }

        /// <summary>
        /// Down makes no changes, so rolling back leaves the procedure, constraints and indexes in
        /// place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
