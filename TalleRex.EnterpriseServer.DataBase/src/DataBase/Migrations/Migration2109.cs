/*
 * Adds two VPS2016 quotas to quota group 30 and renumbers the group's display order to make room
 * for them.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2109, "HyperV - new quotas")]
    public class Migration2109 : Migration
    {
        public override void Up()
        {
            // Quotas above order 14 move down two places, so an entry at 15 becomes 17, leaving
            // slots 15 and 16 free for the inserts; quota 775 is then set to order 27. The block
            // is skipped once VPS2016.NumberOfVirtualNetworks exists, so a rerun can't shift the
            // orders again.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'VPS2016.NumberOfVirtualNetworks')
BEGIN
    UPDATE [dbo].[Quotas] SET [QuotaOrder]=[QuotaOrder]+2 WHERE [GroupID]=30 AND [QuotaOrder] > 14;
    UPDATE [dbo].[Quotas] SET [QuotaOrder]=27 WHERE [GroupID]=30 AND [QuotaId] = 775;

    INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
    VALUES (102240, 30, 15, N'VPS2016.ManagementNetworkEnabled', N'Management Network', 1, 0, NULL, NULL)

    INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
    VALUES (102241, 30, 16, N'VPS2016.NumberOfVirtualNetworks', N'Number Of Virtual Networks', 2, 0, NULL, NULL)
END
GO
");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
