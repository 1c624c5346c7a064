/*
 * Redefines the RDS collection settings update procedure so that it also writes the DuoSecurity
 * column from migration 4071, which runs first by version. Migrating down throws.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Shares its description with 4071, 4073 and 4078. Together they carry the DuoSecurity flag
    /// through the column and the procedures that write and read it.
    /// </summary>
    [Migration(4072, "#10936: Add Duo Security RDS Collection User Group Sync to Duo Admin Portal")]
    public class Migration4072 : Migration
    {
        public override void Down() => throw new NotImplementedException();

        public override void Up()
        {
            // ALTER requires UpdateRDSCollectionSettings to exist already. @DuoSecurity has no
            // default, so every caller must pass it. An @ID that matches no row updates nothing
            // and raises no error. RdsCollectionID is overwritten as well, so callers must resend
            // its current value.
            Execute.Sql(@"ALTER PROCEDURE [dbo].[UpdateRDSCollectionSettings]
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
	@AuthenticateUsingNLA BIT,
	@DuoSecurity BIT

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
	AuthenticateUsingNLA = @AuthenticateUsingNLA,
	DuoSecurity = @DuoSecurity
WHERE ID = @ID
GO");
        }
    }
}
