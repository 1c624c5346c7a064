/*
 * Redefines GetRDSCollectionSettingsByCollectionId so that it returns the settings row of one RDS
 * collection, including EncryptionLevel, SecurityLayer and AuthenticateUsingNLA.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4063, "#11257: Changes to Security Settings in RDS Collection Not Being Saved")]
    public class Migration4063 : Migration
    {
        public override void Up()
        {
            // TOP 1 has no ORDER BY, so it returns at most one row, and if a collection has
            // several settings rows, which one comes back is not defined. A collection with no row
            // gives an empty result set. ALTER PROCEDURE fails if the procedure does not already
            // exist.
            Execute.Sql(@"
                    ALTER PROCEDURE [dbo].[GetRDSCollectionSettingsByCollectionId]
                    (
                    	@RDSCollectionID INT
                    )
                    AS

                    SELECT TOP 1
                    	ID,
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
                    	EncryptionLevel,
                    	SecurityLayer,
                    	AuthenticateUsingNLA
                    	FROM RDSCollectionSettings
                    	WHERE RdsCollectionID = @RDSCollectionID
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
