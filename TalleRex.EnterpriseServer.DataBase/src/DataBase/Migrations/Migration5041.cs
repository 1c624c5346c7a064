using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The two tables UltiProController (TalleRex.EnterpriseServer.Code) reads and writes and no earlier migration creates: the ConnectWise
    /// tickets opened to confirm the deletion of a UKG terminated/on-leave user (one per account; kept after the
    /// account row is gone, so no foreign key), and each account's UKG options.
    /// </summary>
    [Migration(5041, "UKG sync: delete-user tickets and the accounts' UKG settings")]
    public class Migration5041 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"IF OBJECT_ID('dbo.UkgDeleteUserTickets', 'U') IS NULL
	CREATE TABLE [dbo].[UkgDeleteUserTickets](
		[Id] [int] NOT NULL PRIMARY KEY,
		[AccountId] [int] NOT NULL,
		[OrgItemId] [int] NOT NULL,
		[CreatedTime] [datetimeoffset](7) NOT NULL
	)
IF OBJECT_ID('dbo.ExchangeAccountUkgSettings', 'U') IS NULL
	CREATE TABLE [dbo].[ExchangeAccountUkgSettings](
		[AccountId] [int] NOT NULL PRIMARY KEY
			CONSTRAINT [FK_ExchangeAccountUkgSettings_ExchangeAccounts] REFERENCES [dbo].[ExchangeAccounts]([AccountID]) ON DELETE CASCADE,
		[DoNotDisableUserOnUkgStatus] [bit] NOT NULL DEFAULT 0
	)");
        }

        public override void Down()
        {
        }
    }
}
