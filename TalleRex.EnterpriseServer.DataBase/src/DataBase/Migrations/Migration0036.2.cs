/*
 * Adds a nullable Email column to EcSubscriptionBillingAddresses and fills it from the Users row
 * that has the same UserId.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.Database.Extensions;
using System;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(36, "EcSubscriptionBillingAddresses: billing email")]
    public class Migration0036 : Migration
    {
        public override void Up()
        {
            // Column creation and backfill share one guard, so a rerun skips both and never
            // overwrites emails that were edited later.
            if (!this.ColumnExists("EcSubscriptionBillingAddresses", "Email", "dbo"))
            {
                this.Create.Column("Email")
                    .OnTable("EcSubscriptionBillingAddresses")
                    .InSchema("dbo")
                    .AsString(255)
                    .Nullable();

                // Only addresses whose UserId matches a Users row get a value. The rest stay NULL,
                // which the nullable column allows.
                Execute.Sql(
                    @"
                    UPDATE sba 
                        SET Email = Users.Email
                        FROM EcSubscriptionBillingAddresses sba
                            JOIN Users ON sba.UserId = Users.UserId;
                    ");
            }
        }

        public override void Down()
        {
            // The added column is not dropped on rollback.
            throw new NotSupportedException();
        }
    }
}
