/*
 * Recreates the IX_Quotas_HideQuota index on Quotas, covering the listed columns. When
 * SupportsMemoryTables() returns true, it also drops and rebuilds CacheAllocatedQuotas as a
 * memory-optimized, durable table.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// TransactionBehavior.None keeps FluentMigrator from wrapping Up in one transaction, so the
    /// index batch is not undone if the table batch fails.
    /// </summary>
    [Migration(4246, TransactionBehavior.None, "#11917 [Db] Performance Optimization research + Columnstore Index")]
    public class Migration4246 : Migration
    {
        public override void Up()
        {
            // The existing index is dropped first, so the CREATE succeeds whether or not the index
            // was already there.
            Execute.Sql(@"
IF EXISTS(SELECT * FROM sys.indexes WHERE [NAME] = 'IX_Quotas_HideQuota' AND object_id = OBJECT_ID('Quotas'))
  DROP INDEX [IX_Quotas_HideQuota] ON [dbo].[Quotas]

CREATE NONCLUSTERED INDEX IX_Quotas_HideQuota
ON [dbo].[Quotas] ([HideQuota])
INCLUDE ([GroupID],[QuotaOrder],[QuotaName],[QuotaDescription],[QuotaTypeID])
");
            if (this.SupportsMemoryTables())
            {
                // Dropping the table discards every cached row; MakeCacheAllocatedQuotas refills a
                // package only when that package has no rows. The primary key is a nonclustered
                // hash on (PackageId, QuotaId) with 2100000 buckets, alongside a clustered
                // columnstore index.
                Execute.Sql(@"
IF  EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[CacheAllocatedQuotas]') AND type in (N'U'))
	DROP TABLE [dbo].[CacheAllocatedQuotas]

CREATE TABLE [dbo].[CacheAllocatedQuotas]
(
	[PackageId] [int] NOT NULL,
	[QuotaId] [int] NOT NULL,
	[QuotaValue] [int] NULL,

	CONSTRAINT [PK_CacheAllocatedQuotas_PackageId_QuotaId]  PRIMARY KEY NONCLUSTERED HASH 
	(
		[PackageId],
		[QuotaId]
	) WITH ( BUCKET_COUNT = 2100000),

	INDEX CCI_CacheAllocatedQuotas_PackageId_QuotaId CLUSTERED COLUMNSTORE
)
WITH ( MEMORY_OPTIMIZED = ON , DURABILITY = SCHEMA_AND_DATA )
GO");
            }
        }
        public override void Down()
        {
        }
    }
}
