/*
 * Rewrites the MakeCacheAllocatedQuotas stored procedure so that it fills CacheAllocatedQuotas for
 * one package without opening a transaction of its own. Down puts back the body that wraps the
 * insert in BEGIN/COMMIT TRANSACTION and rolls back on error.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4237, "#11663: Alter procedure MakeCacheAllocatedQuotas for avoid 'ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION' exception")]
    public class Migration4237 : Migration
    {
        public override void Up()
        {
            // Up alters nothing unless SupportsMemoryTables() returns true, while Down always runs
            // its ALTER.
            if (this.SupportsMemoryTables())
            {
                // Rows are written only when @PackageId is not null and has no cached rows yet,
                // one row per Quotas row. If anything fails, the CATCH deletes every cached row
                // for that package, so no partial set is left behind.
                Execute.Sql(@"
ALTER PROCEDURE [dbo].[MakeCacheAllocatedQuotas] (
	@PackageID int
)
AS

BEGIN TRY

IF @PackageId IS NOT NULL AND NOT EXISTS (SELECT * FROM CacheAllocatedQuotas WHERE PackageId = @PackageId)
BEGIN	
	INSERT INTO CacheAllocatedQuotas WITH (SNAPSHOT) ([PackageId],[QuotaId],[QuotaValue])
	SELECT @PackageID, Q.QuotaID, dbo.GetPackageAllocatedQuota(@PackageID, Q.QuotaID) 
	FROM Quotas as Q
END
END TRY 
BEGIN CATCH
	delete CacheAllocatedQuotas WHERE [PackageId] = @PackageID;
END CATCH

RETURN
GO
");
            }
        }
        public override void Down()
        {
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[MakeCacheAllocatedQuotas] (
	@PackageID int
)
AS

BEGIN TRANSACTION

BEGIN TRY

IF @PackageId IS NOT NULL AND NOT EXISTS (SELECT * FROM CacheAllocatedQuotas WHERE PackageId = @PackageId)
BEGIN	
	INSERT INTO CacheAllocatedQuotas WITH (SNAPSHOT) ([PackageId],[QuotaId],[QuotaValue])
	SELECT @PackageID, Q.QuotaID, dbo.GetPackageAllocatedQuota(@PackageID, Q.QuotaID) 
	FROM Quotas as Q
END

COMMIT TRANSACTION

END TRY 
BEGIN CATCH
  ROLLBACK TRANSACTION
END CATCH

RETURN
GO
");
        }
    }
}
