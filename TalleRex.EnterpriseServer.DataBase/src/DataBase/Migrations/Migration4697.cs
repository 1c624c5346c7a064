/*
 * Recreates UpdateDeviceLastHeartbeat, UpdateDeviceActiveUser and DeviceUserLightHeartbeat with an
 * optional @ItemID that limits each update to devices of one ItemID; Down recreates them without
 * it. Each procedure defaults @ItemID to NULL and then runs the same statement as its rollback
 * version, so callers that pass only GUIDs keep working. Each procedure is dropped and created in
 * its own Execute.Sql call, with GO placing CREATE PROCEDURE at the start of a batch.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4697, "Cross-Org Device: scope UpdateDeviceLastHeartbeat, UpdateDeviceActiveUser, DeviceUserLightHeartbeat by ItemID")]
public class Migration4697 : Migration
{
    public override void Up()
    {
        // With @DeviceGuid G and @ItemID 5, only the Device row with Guid G and ItemID 5 gets a
        // new LastHeartbeat. Rows with Guid G under other ItemIDs keep theirs.
        Execute.Sql(
            """
            IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateDeviceLastHeartbeat')
            DROP PROCEDURE [dbo].[UpdateDeviceLastHeartbeat]
            GO
            CREATE PROCEDURE [dbo].[UpdateDeviceLastHeartbeat]
            (
            	@DeviceGuid UNIQUEIDENTIFIER,
            	@ItemID     INT = NULL
            )
            AS
            	IF @ItemID IS NOT NULL
            		UPDATE Device
            		SET [LastHeartbeat] = GETDATE()
            		WHERE [Guid] = @DeviceGuid AND [ItemID] = @ItemID;
            	ELSE
            		UPDATE Device
            		SET [LastHeartbeat] = GETDATE()
            		WHERE [Guid] = @DeviceGuid;
            GO
            """);

        // The scoped branch reaches DeviceActiveUsers through DeviceId joined to Device, because
        // ItemID is on Device. The unscoped branch matches DeviceActiveUsers.DeviceGuid directly.
        // Both branches write only rows whose UserGuid is NULL or different, so repeating a call
        // with the same user changes no rows.
        Execute.Sql(
            """
            IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateDeviceActiveUser')
            DROP PROCEDURE [dbo].[UpdateDeviceActiveUser]
            GO
            CREATE PROCEDURE [dbo].[UpdateDeviceActiveUser]
            (
            	@DeviceGuid UNIQUEIDENTIFIER,
            	@UserGuid   UNIQUEIDENTIFIER,
            	@ItemID     INT = NULL
            )
            AS
            	IF @ItemID IS NOT NULL
            		UPDATE dau
            		SET UserGuid = @UserGuid
            		FROM DeviceActiveUsers dau
            		JOIN Device d ON d.Id = dau.DeviceId
            		WHERE d.Guid = @DeviceGuid AND d.ItemID = @ItemID
            			AND (dau.UserGuid IS NULL OR dau.UserGuid != @UserGuid);
            	ELSE
            		UPDATE DeviceActiveUsers
            		SET UserGuid = @UserGuid
            		WHERE DeviceGuid = @DeviceGuid
            			AND (UserGuid IS NULL OR UserGuid != @UserGuid);
            GO
            """);

        // DeviceUsers rows are scoped through their DeviceId, so with @ItemID set only users tied
        // to a device of that ItemID get a new LastHeartbeat.
        Execute.Sql(
            """
            IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeviceUserLightHeartbeat')
            DROP PROCEDURE [dbo].[DeviceUserLightHeartbeat]
            GO
            CREATE PROCEDURE [dbo].[DeviceUserLightHeartbeat]
            (
            	@UserGuid UNIQUEIDENTIFIER,
            	@ItemID   INT = NULL
            )
            AS
            	IF @ItemID IS NOT NULL
            		UPDATE du
            		SET LastHeartbeat = GETDATE()
            		FROM DeviceUsers du
            		JOIN Device d ON d.Id = du.DeviceId
            		WHERE du.Guid = @UserGuid AND d.ItemID = @ItemID;
            	ELSE
            		UPDATE DeviceUsers
            		SET LastHeartbeat = GETDATE()
            		WHERE [Guid] = @UserGuid;
            GO
            """);
    }

    public override void Down()
    {
        // After rollback the procedures take no @ItemID, so any caller that still passes it gets a
        // too-many-arguments error from SQL Server.
        Execute.Sql(
            """
            IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateDeviceLastHeartbeat')
            DROP PROCEDURE [dbo].[UpdateDeviceLastHeartbeat]
            GO
            CREATE PROCEDURE [dbo].[UpdateDeviceLastHeartbeat]
            (
            	@DeviceGuid UNIQUEIDENTIFIER
            )
            AS
            	UPDATE Device
            	SET [LastHeartbeat] = GETDATE()
            	WHERE [Guid] = @DeviceGuid;
            GO
            """);

        // This NULL-or-different condition selects the same rows as the unscoped branch of Up,
        // written with an extra IS NOT NULL.
        Execute.Sql(
            """
            IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateDeviceActiveUser')
            DROP PROCEDURE [dbo].[UpdateDeviceActiveUser]
            GO
            CREATE PROCEDURE [dbo].[UpdateDeviceActiveUser]
            (
            	@DeviceGuid UNIQUEIDENTIFIER,
            	@UserGuid   UNIQUEIDENTIFIER
            )
            AS
            	UPDATE DeviceActiveUsers
            	SET UserGuid = @UserGuid
            	WHERE DeviceGuid = @DeviceGuid
            		AND (UserGuid IS NULL OR UserGuid IS NOT NULL AND UserGuid != @UserGuid);
            GO
            """);

        Execute.Sql(
            """
            IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeviceUserLightHeartbeat')
            DROP PROCEDURE [dbo].[DeviceUserLightHeartbeat]
            GO
            CREATE PROCEDURE [dbo].[DeviceUserLightHeartbeat]
            (
            	@UserGuid UNIQUEIDENTIFIER
            )
            AS
            	UPDATE DeviceUsers
            	SET LastHeartbeat = GETDATE()
            	WHERE [Guid] = @UserGuid;
            GO
            """);
    }
}
