using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The ConnectWise ticket that AzureAppConsentApprovalController opens for a consent request (and closes on the
    /// decision): its id and when it was opened. Migration 4815 created the table without them.
    /// </summary>
    [Migration(5040, "Consent approval requests: the ConnectWise ticket opened for the request")]
    public class Migration5040 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"IF COL_LENGTH('dbo.AzureAppConsentApprovalRequest', 'CwTicketId') IS NULL
	ALTER TABLE [dbo].[AzureAppConsentApprovalRequest] ADD [CwTicketId] [int] NULL
IF COL_LENGTH('dbo.AzureAppConsentApprovalRequest', 'CwTicketCreatedUtc') IS NULL
	ALTER TABLE [dbo].[AzureAppConsentApprovalRequest] ADD [CwTicketCreatedUtc] [datetime2](7) NULL");
        }

        public override void Down()
        {
        }
    }
}
