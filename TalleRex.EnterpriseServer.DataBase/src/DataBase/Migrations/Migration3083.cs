/*
 * Rebuilds two nonclustered indexes on ExchangeAccounts, one keyed on UserPrincipalNameHash and
 * one on PrimaryEmailAddressHash. Each is dropped first if an index of that name exists, then
 * created again. Both carry the same INCLUDE list, so a row found by either hash can supply those
 * columns without a read of the base table.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3083, "Optimize GetFullExchangeAccount sql - add keys")]
    public class Migration3083 : Migration
    {
        public override void Up()
        {
            // The INCLUDE list holds the same eleven column names that GetSimpleExchangeAccount
            // selects. With one index per hash column, each side of that procedure's OR condition
            // can be answered by its own index seek.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_ExchangeAccounts_UserPrincipalNameHash')
BEGIN
	DROP INDEX [IX_ExchangeAccounts_UserPrincipalNameHash] ON [dbo].[ExchangeAccounts]
END
GO

CREATE NONCLUSTERED INDEX [IX_ExchangeAccounts_UserPrincipalNameHash] ON [dbo].[ExchangeAccounts]
(
	[UserPrincipalNameHash] ASC
)
INCLUDE([AccountID],[ItemID],[AccountType],[AccountName],[DisplayName],[O365WrongAccount],[IsO365Account],[IsO365PasswordSynced],[TwoFactorProvider],[ScreenConnectAllowed],[DeviceProfileOverride]) 
WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
GO

IF EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_ExchangeAccounts_PrimaryEmailAddressHash')
BEGIN
	DROP INDEX [IX_ExchangeAccounts_PrimaryEmailAddressHash] ON [dbo].[ExchangeAccounts]
END
GO

CREATE NONCLUSTERED INDEX [IX_ExchangeAccounts_PrimaryEmailAddressHash] ON [dbo].[ExchangeAccounts]
(
	[PrimaryEmailAddressHash] ASC
)
INCLUDE([AccountID],[ItemID],[AccountType],[AccountName],[DisplayName],[O365WrongAccount],[IsO365Account],[IsO365PasswordSynced],[TwoFactorProvider],[ScreenConnectAllowed],[DeviceProfileOverride]) 
WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, SORT_IN_TEMPDB = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
GO
");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
