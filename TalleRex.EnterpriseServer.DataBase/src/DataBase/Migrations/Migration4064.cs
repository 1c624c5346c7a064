/*
 * Redefines UpdateRDSCollectionSettings so that one call overwrites every settings column of a
 * single RDSCollectionSettings row, chosen by @ID, including the security layer, encryption level
 * and NLA flag.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4064, "#11257: Changes to Security Settings in RDS Collection Not Being Saved")]
    public class Migration4064 : Migration
    {
        public override void Up()
        {
            // Every column is assigned, so callers must pass the current value of any setting they
            // do not mean to change, and a NULL argument writes NULL. The row is matched on ID
            // alone and RdsCollectionID is overwritten too, so the same call can attach the row to
            // another collection. An @ID that matches no row updates nothing and raises no error.
            Execute.Sql(@"
                    ALTER PROCEDURE [dbo].[UpdateRDSCollectionSettings]
(
	@ID INT,
	@RDSCollectionID INT,
	@DisconnectedSessionLimitMin INT, 
	@ActiveSessionLimitMin INT,
	@IdleSessionLimitMin INT,
	@BrokenConnectionAction NVARCHAR(20),
	@AutomaticReconnectionEnabled BIT,
	@TemporaryFoldersDeletedOnExit BIT,
	@TemporaryFoldersPerSession BIT,
	@ClientDeviceRedirectionOptions NVARCHAR(250),
	@ClientPrinterRedirected BIT,
	@ClientPrinterAsDefault BIT,
	@RDEasyPrintDriverEnabled BIT,
	@MaxRedirectedMonitors INT,
	@SecurityLayer  NVARCHAR(30),
	@EncryptionLevel NVARCHAR(30),
	@AuthenticateUsingNLA BIT

)
AS

UPDATE RDSCollectionSettings
SET
	RdsCollectionID = @RDSCollectionID,
	DisconnectedSessionLimitMin = @DisconnectedSessionLimitMin,
	ActiveSessionLimitMin = @ActiveSessionLimitMin,
	IdleSessionLimitMin = @IdleSessionLimitMin,
	BrokenConnectionAction = @BrokenConnectionAction,
	AutomaticReconnectionEnabled = @AutomaticReconnectionEnabled,
	TemporaryFoldersDeletedOnExit = @TemporaryFoldersDeletedOnExit,
	TemporaryFoldersPerSession = @TemporaryFoldersPerSession,
	ClientDeviceRedirectionOptions = @ClientDeviceRedirectionOptions,
	ClientPrinterRedirected = @ClientPrinterRedirected,
	ClientPrinterAsDefault = @ClientPrinterAsDefault,
	RDEasyPrintDriverEnabled = @RDEasyPrintDriverEnabled,
	MaxRedirectedMonitors = @MaxRedirectedMonitors,
	SecurityLayer = @SecurityLayer,
	EncryptionLevel = @EncryptionLevel,
	AuthenticateUsingNLA = @AuthenticateUsingNLA
WHERE ID = @ID
GO
          ");
        }

        /// <summary>
        /// Down makes no changes, so the procedure keeps the definition Up gave it.
        /// </summary>
        public override void Down()
        {
        }
    }
}
