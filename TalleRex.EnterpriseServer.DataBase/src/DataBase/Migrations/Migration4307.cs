/*
 * Splits the email security customer-routes quota into separate inbound and outbound quotas, then
 * renumbers the later quotas in group 80 so the new outbound quota sits at order 4.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4307, "#12200, [Settings > Email Routes] Emails routes show/hide should ONLY be managed by Quotas set")]
    public class Migration4307 : Migration
    {
        private const string NEXT_QUOTA_ID_SQL = "SELECT MAX(QuotaID) + 1 FROM [dbo].[Quotas]";

        public override void Up()
        {
            // The guard checks for the renamed inbound quota, so after one run the whole block is
            // skipped. The new QuotaID is MAX + 1: with a highest id of 120, the outbound quota
            // gets 121. The three later quotas move to orders 5, 6 and 7 to follow it.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'EmailSecurity.InboundCustomerRoutesAllowed')
BEGIN
INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
VALUES ((SELECT MAX(QuotaID) + 1 FROM [dbo].[Quotas]), 80, 4, N'EmailSecurity.OutboundCustomerRoutesAllowed', N'Allow Outbound Customer Routes', 1, 0, NULL, NULL)
UPDATE [dbo].[Quotas] SET [QuotaName] = 'EmailSecurity.InboundCustomerRoutesAllowed' WHERE [QuotaName] = 'EmailSecurity.CustomerRoutesAllowed'
UPDATE [dbo].[Quotas] SET [QuotaOrder] = 5 WHERE [QuotaName] = 'EmailSecurity.DailyJournalEmails'
UPDATE [dbo].[Quotas] SET [QuotaOrder] = 6 WHERE [QuotaName] = 'EmailSecurity.ForceEnableEmailSecurityOnCreation'
UPDATE [dbo].[Quotas] SET [QuotaOrder] = 7 WHERE [QuotaName] = 'EmailSecurity.ForceEnableDailyEmailJournalOnCreation'
END
GO
");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
