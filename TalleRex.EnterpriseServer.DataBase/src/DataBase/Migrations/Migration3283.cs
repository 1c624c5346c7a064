/*
 * Creates four asset-manager tables: asset types under existing categories, properties defined per
 * type, assets owned by users, and per-asset property values. Each table is created only when no
 * table of that name exists, so a rerun leaves existing tables alone.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.Base;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3283, "#3168: Documentation - Site Surveys")]
    public class Migration3283 : Migration
    {
        public override void Up()
        {
// The tables must be created in this order because each foreign key points at a table made
// earlier, and AssetManagerCategories and Users must already exist. Deleting a category, type,
// type property or user cascades down the chain. The AssetId key on asset properties has no
// cascade, so deleting an asset is refused while property rows still refer to it.
Execute.Sql(@"IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AssetManagerAssetTypes')
BEGIN
	CREATE TABLE [dbo].[AssetManagerAssetTypes](
		[Id] [int] PRIMARY KEY IDENTITY(1,1) NOT NULL,
		[Name] nvarchar(256) NOT NULL,
		[CategoryId] int NOT NULL,
		FOREIGN KEY (CategoryId) REFERENCES dbo.AssetManagerCategories(Id) ON DELETE CASCADE
	)
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AssetManagerAssetTypeProperties')
BEGIN
	CREATE TABLE [dbo].[AssetManagerAssetTypeProperties](
		[Id] [int] PRIMARY KEY IDENTITY(1,1) NOT NULL,
		[AssetTypeId] int NOT NULL,
		[Name] nvarchar(256) NOT NULL,
		[Type] int NOT NULL,
		FOREIGN KEY (AssetTypeId) REFERENCES dbo.AssetManagerAssetTypes(Id) ON DELETE CASCADE
	)
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AssetManagerAssets')
BEGIN
	CREATE TABLE [dbo].[AssetManagerAssets](
		[Id] [int] PRIMARY KEY IDENTITY(1,1) NOT NULL,
		[AssetTypeId] int NOT NULL,
		[Name] nvarchar(256) NOT NULL,
		[UserId] int NOT NULL,
		FOREIGN KEY (AssetTypeId) REFERENCES dbo.AssetManagerAssetTypes(Id) ON DELETE CASCADE,
		FOREIGN KEY (UserId) REFERENCES dbo.Users(UserId) ON DELETE CASCADE
	)
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AssetManagerAssetProperties')
BEGIN
	CREATE TABLE [dbo].[AssetManagerAssetProperties](
		[Id] [int] PRIMARY KEY IDENTITY(1,1) NOT NULL,
		[AssetId] int NOT NULL,
		[PropertyId] int NOT NULL,
		[Value] nvarchar(max) NULL,
		FOREIGN KEY (AssetId) REFERENCES dbo.AssetManagerAssets(Id),
		FOREIGN KEY (PropertyId) REFERENCES dbo.AssetManagerAssetTypeProperties(Id) ON DELETE CASCADE
	)
END
GO");
        }
        /// <summary>
        /// Empty; the created tables stay after a rollback.
        /// </summary>
        public override void Down()
        {
        }
    }
}
