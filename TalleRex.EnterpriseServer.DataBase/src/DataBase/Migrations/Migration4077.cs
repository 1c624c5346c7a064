/*
 * Renames the descriptions of the three hidden Account Management quotas added in migration 4074.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4077, "#10984: Rename Invisible Quotas")]
    public class Migration4077 : Migration
    {
        public override void Up()
        {
            // Matches by QuotaName, so a missing quota is simply not updated, and a rerun changes
            // nothing.
            Execute.Sql(@"UPDATE [dbo].[Quotas]
SET QuotaDescription = 'Customers'
WHERE QuotaName = 'AccountManagement.Customers'

UPDATE [dbo].[Quotas]
SET QuotaDescription = 'Resellers'
WHERE QuotaName = 'AccountManagement.Resellers'

UPDATE [dbo].[Quotas]
SET QuotaDescription = 'Technicians'
WHERE QuotaName = 'AccountManagement.Technicians'");
        }

        public override void Down() => throw new NotImplementedException();
    }
}
