/*
 * Redefines the procedure that reads RDS collection settings by collection ID so that it also
 * returns DuoSecurity. Migrating down throws.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Completes the DuoSecurity chain begun in 4071, after the insert and update procedures in
    /// 4072 and 4073.
    /// </summary>
    [Migration(4078, "#10936: Add Duo Security RDS Collection User Group Sync to Duo Admin Portal")]
    public class Migration4078 : Migration
    {
        public override void Down() => throw new NotImplementedException();

        public override void Up()
        {
            // TOP 1 returns at most one row, so an unknown collection ID gives the caller an empty
            // result. DuoSecurity is NULL for rows where it was never set, so readers must allow
            // for NULL.
            Execute.Sql(@"ALTER PROCEDURE [dbo].[GetRDSCollectionSettingsByCollectionId]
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
                    	AuthenticateUsingNLA,
						DuoSecurity
                    	FROM RDSCollectionSettings
                    	WHERE RdsCollectionID = @RDSCollectionID
GO  ");
        }
    }
}
