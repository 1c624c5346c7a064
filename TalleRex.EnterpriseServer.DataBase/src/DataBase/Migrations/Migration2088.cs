#if NETCOREAPP
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

// Update key FK_ExchangeMailboxesStatistics_ExchangeAccounts
[Migration(2088, "Update key FK_ExchangeMailboxesStatistics_ExchangeAccounts")]
public class Migration2088 : Migration
{
    public override void Up()
    {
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
    }
}
#endif
