/*
 * Converts the five Schedule time columns to DATETIMEOFFSET. When MigrationHelper reports support
 * for memory tables, it also adds a memory-optimized filegroup and rebuilds CacheAllocatedQuotas
 * as a memory-optimized table. TransactionBehavior.None stops FluentMigrator from wrapping the
 * migration, since ALTER DATABASE cannot run inside a user transaction, so the schedule step opens
 * its own transaction instead.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4214, TransactionBehavior.None, "#11757 [Db Optimization] In Memory table CacheAllocatedQuotas")]
	public class Migration4214 : Migration
	{
        public override void Up()
        {
            // ALTER COLUMN gives the stored values a +00:00 offset. TODATETIMEOFFSET then keeps
            // each clock time and attaches the server's current offset in minutes, the same offset
            // for every row. Example: 09:00 on a server at +02:00 ends up as 09:00 +02:00.
            Execute.Sql(@"
BEGIN TRANSACTION

    ALTER TABLE [dbo].[Schedule]
        ALTER COLUMN FromTime DATETIMEOFFSET

    ALTER TABLE [dbo].[Schedule]
        ALTER COLUMN ToTime DATETIMEOFFSET

    ALTER TABLE [dbo].[Schedule]
        ALTER COLUMN StartTime DATETIMEOFFSET

    ALTER TABLE [dbo].[Schedule]
        ALTER COLUMN LastRun DATETIMEOFFSET

    ALTER TABLE [dbo].[Schedule]
        ALTER COLUMN NextRun DATETIMEOFFSET

    UPDATE [dbo].[Schedule] SET 
                FromTime = TODATETIMEOFFSET(FromTime, DATEPART(TZOFFSET, SYSDATETIMEOFFSET())),
                ToTime = TODATETIMEOFFSET(ToTime, DATEPART(TZOFFSET, SYSDATETIMEOFFSET())),
                StartTime = TODATETIMEOFFSET(StartTime, DATEPART(TZOFFSET, SYSDATETIMEOFFSET())),
                LastRun = TODATETIMEOFFSET(LastRun, DATEPART(TZOFFSET, SYSDATETIMEOFFSET())),
                NextRun = TODATETIMEOFFSET(NextRun, DATEPART(TZOFFSET, SYSDATETIMEOFFSET()))

COMMIT TRANSACTION
GO
");

            if (MigrationHelper.SupportsMemoryTables(this))
            {
                // The filegroup is added only if no 'FX' filegroup with a file exists yet. Its
                // file path is the rows data file's path with '_memory_optimized_file' appended,
                // passed through EXEC as literal text. The table swap runs only while
                // CacheAllocatedQuotas is not memory-optimized. The old table and its key are
                // renamed to free both names, and the rows are then copied into a table hashed on
                // PackageId and QuotaId with 1024 buckets.
                Execute.Sql(@"
ALTER DATABASE CURRENT SET AUTO_CLOSE OFF;
GO

DECLARE @DbFilePath nvarchar(max) = (SELECT physical_name FROM sys.database_files WHERE type = 0)
DECLARE @OltpFileEnding nvarchar(100) = '_memory_optimized_file' 
DECLARE @OltpFileName nvarchar(max) = 'Cynedex' + @OltpFileEnding
DECLARE @OltpFilePath nvarchar(max) = @DbFilePath + @OltpFileEnding

IF NOT EXISTS(SELECT * FROM sys.filegroups fg
join sys.master_files f on f.data_space_id = fg.data_space_id
WHERE fg.type = 'FX') 
BEGIN
        ALTER DATABASE CURRENT ADD FILEGROUP [cynedex_memory_optimized_filegroup] CONTAINS MEMORY_OPTIMIZED_DATA;
        EXEC('ALTER DATABASE CURRENT ADD FILE ( NAME = ''' + @OltpFileName + ''', FILENAME = ''' + @OltpFilePath + ''') TO FILEGROUP [cynedex_memory_optimized_filegroup]');
END

IF OBJECT_ID('dbo.CacheAllocatedQuotas', 'U') IS NOT NULL AND (OBJECTPROPERTY(OBJECT_ID('dbo.CacheAllocatedQuotas'),'TableIsMemoryOptimized') = 0 OR OBJECTPROPERTY(OBJECT_ID('dbo.CacheAllocatedQuotas'),'TableIsMemoryOptimized') IS NULL)
BEGIN 
	EXEC dbo.sp_rename @objname = N'[dbo].[CacheAllocatedQuotas]', @newname = N'CacheAllocatedQuotas_old', @objtype = N'OBJECT'

	IF EXISTS (SELECT * FROM sys.key_constraints WHERE name = 'CacheAllocatedQuotas_primaryKey')
	BEGIN
		EXEC sp_rename 'CacheAllocatedQuotas_old.CacheAllocatedQuotas_primaryKey', 'CacheAllocatedQuotas_old_primaryKey'
	END

	CREATE TABLE [dbo].[CacheAllocatedQuotas]
	(
		[PackageId] [int] NOT NULL,
		[QuotaId] [int] NOT NULL,
		[QuotaValue] [int] NULL,

		CONSTRAINT [CacheAllocatedQuotas_primaryKey] PRIMARY KEY NONCLUSTERED HASH 
		(
			[PackageId],
			[QuotaId]
		) WITH (BUCKET_COUNT = 1024)
	) WITH (MEMORY_OPTIMIZED = ON, DURABILITY = SCHEMA_AND_DATA);

	INSERT INTO [dbo].[CacheAllocatedQuotas] ([PackageId], [QuotaId], [QuotaValue]) 
	SELECT [PackageId], [QuotaId], [QuotaValue] FROM [dbo].[CacheAllocatedQuotas_old];
END
");
            }
        }

		public override void Down()
		{
			throw new System.NotSupportedException();
		}
	}
}
