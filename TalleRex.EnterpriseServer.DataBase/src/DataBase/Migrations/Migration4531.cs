/*
 * Creates four tables for archived assets. AssetManagerArchivedAssets holds one row per archived
 * asset, with its section, category and type stored as both id and name, plus deletion time and
 * disposition data. The properties, logs and tags tables hold rows linked to it through
 * ArchivedAssetId.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    
    [Migration(4531, "[#13036] [Documentation -> Assets] Implement Soft Deletion Logic for Assets")]
    public class Migration4531 : Migration
    {
        public override void Up()
        {
            // The parent table is created first because the other three reference its Id. Those
            // keys have no cascade, so an archived asset cannot be deleted while child rows point
            // at it. No CREATE is guarded, so the batch fails if any of these tables already
            // exists.
            Execute.Sql(@"
  CREATE TABLE AssetManagerArchivedAssets(
	[Id] INT NOT NULL IDENTITY(1,1) PRIMARY KEY,
	[AssetSectionId] INT NOT NULL,
	[AssetSectionName] varchar(255) NOT NULL,
	[AssetCategoryId] INT NOT NULL,
	[AssetCategoryName] varchar(255) NOT NULL,
	[AssetTypeId] INT NOT NULL,
	[AssetTypeName] varchar(255) NOT NULL,
	[Name] varchar(255) NOT NULL,
	[DeletedOn] DATETIME NOT NULL,
	[DispositionStatus] INT NOT NULL,
	[DispositionSubStatus] INT,
	[DispositionNotes] varchar(max))

CREATE TABLE AssetManagerArchivedAssetProperties(
	[Id] INT NOT NULL IDENTITY(1,1) PRIMARY KEY,
	[ArchivedAssetId] INT NOT NULL,
	[AssetTypeId] INT NOT NULL,
	[Name] varchar(255) NOT NULL,
	[Type] INT NOT NULL,
	[Order] INT NOT NULL,
	[MetaData] varchar(255),
	[Value] varchar(255),
	FOREIGN KEY (ArchivedAssetId) REFERENCES AssetManagerArchivedAssets(Id))   

CREATE TABLE AssetManagerArchivedAssetLogs(
	[Id] INT NOT NULL IDENTITY(1,1) PRIMARY KEY,
	[ArchivedAssetId] INT NOT NULL,
	[UserId] INT NOT NULL,
	[Username] varchar(255),
	[Comment] varchar(max) NOT NULL,
	[ModifiedDate] datetime NOT NULL
	FOREIGN KEY (ArchivedAssetId) REFERENCES AssetManagerArchivedAssets(Id))                         

CREATE TABLE AssetManagerArchivedAssetTags(
	[Id] INT NOT NULL IDENTITY(1,1) PRIMARY KEY,
	[ArchivedAssetId] INT NOT NULL,
	[Name] varchar(255) NOT NULL,
	[Type] INT NOT NULL,
	FOREIGN KEY (ArchivedAssetId) REFERENCES AssetManagerArchivedAssets(Id))
                         ");

        }

        public override void Down()
        {
        }
    }
}
