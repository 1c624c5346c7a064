using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The marks OrganizationController (TalleRex.EnterpriseServer.Code) sets and reads: the default organization of a space's users
    /// (ExchangeOrganizations.IsDefault) and an account's exclusion from mailbox logon blocking
    /// (ExchangeAccounts.ExcludeFromMailboxLogonBlocking, the flag the user roles name).
    /// </summary>
    [Migration(5052, "Default organization and the mailbox logon blocking exclusion")]
    public class Migration5052 : Migration
    {
        public override void Up()
        {
            if (!Schema.Table("ExchangeOrganizations").Column("IsDefault").Exists())
                Create.Column("IsDefault").OnTable("ExchangeOrganizations").AsBoolean().NotNullable().WithDefaultValue(false);
            if (!Schema.Table("ExchangeAccounts").Column("ExcludeFromMailboxLogonBlocking").Exists())
                Create.Column("ExcludeFromMailboxLogonBlocking").OnTable("ExchangeAccounts").AsBoolean().NotNullable().WithDefaultValue(false);
        }

        public override void Down()
        {
        }
    }
}
