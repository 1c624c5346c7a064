using System;
using FluentMigrator;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Replaces UpdateDomain so callers can also store IsExpirationDisabled; every call must now
    /// pass all nine parameters.
    /// </summary>
    [Migration(2271, "#2023. Domain Expiration Report - customer links. Add update of IsExpiredDisabled")]
    public class Migration2271 : Migration
    {
        public override void Up()
        {
            // Drop-then-create keeps the step re-runnable. The GO separators only split batches if
            // the runner handles them, since SQL Server itself does not accept GO. Zero for the
            // zone, web site or mail domain id is stored as NULL. RAISERROR at severity 16 does
            // not stop the procedure, so an explicit RETURN follows it when the rights check fails.
            Execute.Sql("IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateDomain')\r\n" +
						"DROP PROCEDURE [dbo].[UpdateDomain]\r\n" +
                        "GO\r\n\r\n" +
						"SET ANSI_NULLS ON\r\n" +
						"GO\r\n" +
						"SET QUOTED_IDENTIFIER OFF\r\n" +
						"GO\r\n" +
						"CREATE PROCEDURE [dbo].[UpdateDomain]\r\n" +
						"(\r\n" +
						"\t@DomainID int,\r\n" +
						"\t@ActorID int,\r\n" +
						"\t@ZoneItemID int,\r\n" +
						"\t@HostingAllowed bit,\r\n" +
						"\t@WebSiteID int,\r\n" +
						"\t@MailDomainID int,\r\n" +
						"\t@DomainItemID int,\r\n" +
						"\t@IsAutoRenew bit,\r\n" +
						"\t@IsExpirationDisabled bit\r\n" +
						")\r\n" +
						"AS\r\n\r\n\r\n" +
						"DECLARE @PackageID int\r\n" +
						"SELECT @PackageID = PackageID FROM Domains\r\n" +
						"WHERE DomainID = @DomainID\r\n\r\n" +
						"IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0\r\n" +
						"BEGIN\r\n" +
						"RAISERROR('You are not allowed to access this package', 16, 1)\r\n" +
						"RETURN\r\n" +
						"END\r\n\r\n" +
						"IF @ZoneItemID = 0 SET @ZoneItemID = NULL\r\n" +
						"IF @WebSiteID = 0 SET @WebSiteID = NULL\r\n" +
						"IF @MailDomainID = 0 SET @MailDomainID = NULL\r\n\r\n\r\n" +
						"UPDATE Domains\r\n" +
						"SET\r\n" +
						"\tZoneItemID = @ZoneItemID,\r\n" +
						"\tHostingAllowed = @HostingAllowed,\r\n" +
						"\tWebSiteID = @WebSiteID,\r\n" +
						"\tMailDomainID = @MailDomainID,\r\n" +
						"\tDomainItemID = @DomainItemID,\r\n" +
						"\tIsAutoRenew = @IsAutoRenew,\r\n" +
                        "\tIsExpirationDisabled = @IsExpirationDisabled\r\n" +
						"WHERE\r\n" +
						"\tDomainID = @DomainID\r\n" +
						"RETURN\r\n" +
                        "GO");
        }

        /// <summary>
        /// No rollback exists. Reverting needs a restore or a hand-written script.
        /// </summary>
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
