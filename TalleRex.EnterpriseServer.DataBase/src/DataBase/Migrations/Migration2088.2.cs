/*
 * Recreates the statistics-to-accounts foreign key with ON DELETE CASCADE, so deleting an
 * ExchangeAccounts row also deletes its ExchangeMailboxesStatistics rows.
 */
using System;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [FluentMigrator.Migration(2088, "Update key FK_ExchangeMailboxesStatistics_ExchangeAccounts")]
    public class Migration2088 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // The drop is guarded, so a missing key is fine; WITH CHECK validates existing rows,
            // so any statistics row whose ExchangeAccountId has no matching account makes the add
            // fail.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'F' AND name = 'FK_ExchangeMailboxesStatistics_ExchangeAccounts')
BEGIN
  ALTER TABLE [dbo].ExchangeMailboxesStatistics
  DROP CONSTRAINT FK_ExchangeMailboxesStatistics_ExchangeAccounts
END  

ALTER TABLE [dbo].ExchangeMailboxesStatistics  WITH CHECK ADD  CONSTRAINT FK_ExchangeMailboxesStatistics_ExchangeAccounts FOREIGN KEY(ExchangeAccountId)
REFERENCES [dbo].ExchangeAccounts (AccountID)
ON DELETE CASCADE
GO");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
