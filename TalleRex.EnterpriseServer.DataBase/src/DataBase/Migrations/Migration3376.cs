/*
 * Migration 3376 adds the 'Web.ContentExpirationHeaders' quota to group 2 at order 41, typed as a
 * combo value, unless a quota of that name already exists.
 */
using System;
using FluentMigrator;
using TalleRex.Providers.Base.OS;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3376, "#10423: Addition of \x0022Content Expiration Headers\x0022 Quota in Hosting Plans")]
    public class Migration3376 : Migration
    {
        public override void Up()
        {
            // QuotaID comes from max(QuotaID) + 1 evaluated within the INSERT; if the highest is
            // 700, the new row gets 701.
            Execute.Sql($@"
                        IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = '{"Web.ContentExpirationHeaders"}')
                        BEGIN
                            INSERT [dbo].[Quotas]  ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota]) 
                            VALUES (({"select max(QuotaID) + 1 from [dbo].[Quotas]"}), 2, 41, N'{"Web.ContentExpirationHeaders"}', N'Content Expiration Headers', {(int)QuotaType.ComboValue:D}, 0)
                        END
                        GO
            ");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
