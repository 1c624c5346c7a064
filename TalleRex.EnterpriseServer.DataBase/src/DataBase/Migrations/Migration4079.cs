/*
 * Adds a nullable BlockLocalSignatures flag to Exchange accounts.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4079, "#11326, Signature management: Enhanced Email Signature Management with Local Signature Blocking Option")]
    public class Migration4079 : Migration
    {
        public override void Up()
        {
            // The check goes through sys.columns, so a rerun skips the ALTER. Existing accounts
            // get NULL, which readers see rather than false.
            Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM sys.columns WHERE [name] = N'BlockLocalSignatures' AND [object_id] = OBJECT_ID(N'ExchangeAccounts'))
BEGIN
	ALTER TABLE [dbo].[ExchangeAccounts] ADD [BlockLocalSignatures] BIT NULL
END
GO");
        }
        public override void Down() => throw new NotImplementedException();
    }
}
