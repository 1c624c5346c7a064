/*
 * Redefines DeviceLightHeartbeat so that a non-null @ItemID stamps LastHeartbeat on only that
 * item's row for the GUID. A null @ItemID, the default, stamps every row that shares the GUID.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4675, "Scope DeviceLightHeartbeat to a single org when @ItemID is supplied")]
    public class Migration4675 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeviceLightHeartbeat')
DROP PROCEDURE DeviceLightHeartbeat
GO
CREATE PROCEDURE [dbo].[DeviceLightHeartbeat]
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
");
        }

        public override void Down()
        {
            // Restores the single-parameter form, so callers that pass @ItemID get an error after
            // rollback.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeviceLightHeartbeat')
DROP PROCEDURE DeviceLightHeartbeat
GO
CREATE PROCEDURE [dbo].[DeviceLightHeartbeat]
(
	@DeviceGuid UNIQUEIDENTIFIER
)
AS
	UPDATE Device
	SET [LastHeartbeat] = GETDATE()
	WHERE [Guid] = @DeviceGuid;
GO
");
        }
    }
}
