/*
 * Redefines the RDS collection settings insert procedure to store DuoSecurity alongside the
 * session, redirection and security settings. It returns the new row's ID through an output
 * parameter. Migrating down throws.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Depends on the DuoSecurity column from migration 4071, which sorts earlier by version.
    /// </summary>
    [Migration(4073, "#10936: Add Duo Security RDS Collection User Group Sync to Duo Admin Portal")]
    public class Migration4073 : Migration
    {
        public override void Down() => throw new NotImplementedException();

        public override void Up()
        {
            // SCOPE_IDENTITY returns only the identity generated by this INSERT in this scope. An
            // identity created by a trigger on RDSCollectionSettings therefore does not reach
            // @RDSCollectionSettingsID. None of the eighteen parameters has a default, so callers
            // must pass each one, using NULL for DuoSecurity where the column allows it.
            Execute.Sql(@"ALTER PROCEDURE [dbo].[AddRDSCollectionSettings]
(
	@RDSCollectionSettingsID INT OUTPUT,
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

INSERT INTO RDSCollectionSettings
(
	RdsCollectionID,
	DisconnectedSessionLimitMin, 
	ActiveSessionLimitMin,
	IdleSessionLimitMin,
	BrokenConnectionAction,
	AutomaticReconnectionEnabled,
	TemporaryFoldersDeletedOnExit,
	TemporaryFoldersPerSession,
	ClientDeviceRedirectionOptions,
	ClientPrinterRedirected,
	ClientPrinterAsDefault,
	RDEasyPrintDriverEnabled,
	MaxRedirectedMonitors,
	SecurityLayer,
	EncryptionLevel,
	AuthenticateUsingNLA,
	DuoSecurity
)
VALUES
(
	@RDSCollectionID,
	@DisconnectedSessionLimitMin, 
	@ActiveSessionLimitMin,
	@IdleSessionLimitMin,
	@BrokenConnectionAction,
	@AutomaticReconnectionEnabled,
	@TemporaryFoldersDeletedOnExit,
	@TemporaryFoldersPerSession,
	@ClientDeviceRedirectionOptions,
	@ClientPrinterRedirected,
	@ClientPrinterAsDefault,
	@RDEasyPrintDriverEnabled,
	@MaxRedirectedMonitors,
	@SecurityLayer,
	@EncryptionLevel,
	@AuthenticateUsingNLA,
	@DuoSecurity
)

SET @RDSCollectionSettingsID = SCOPE_IDENTITY()

RETURN

GO  ");
        }
    }
}
