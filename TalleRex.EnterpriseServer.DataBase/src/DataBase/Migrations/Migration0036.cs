/*
 * Adds a nullable 255-character Email column to EcSubscriptionBillingAddresses and copies each
 * address's user email into it.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.DataBase.Extensions;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(36, "EcSubscriptionBillingAddresses: billing email")]
public class Migration0036 : Migration
{
    public override void Up()
    {
        // The whole step, backfill included, is skipped when the column exists, so a rerun never
        // overwrites stored emails; addresses whose UserId matches no user stay NULL.
        if (!this.ColumnExists("EcSubscriptionBillingAddresses", "Email", "dbo"))
        {
            Create.Column("Email").OnTable("EcSubscriptionBillingAddresses").InSchema("dbo").AsString(255).Nullable();

            Execute.Sql(
                @"
                    UPDATE sba 
                        SET Email = Users.Email
                        FROM EcSubscriptionBillingAddresses sba
                            JOIN Users ON sba.UserId = Users.UserId;
                    "
            );
        }
    }

    public override void Down()
    {
    }
}
