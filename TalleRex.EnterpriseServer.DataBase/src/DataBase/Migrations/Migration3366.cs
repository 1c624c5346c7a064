/*
 * Creates the AssetsLog table, which records a comment, the acting user and a time for changes to
 * an asset.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3366, "#10231: Assets: Asset Audit Log")]
public class Migration3366 : Migration
{
	public override void Up()
	{
		// Both foreign keys mean a log row can be inserted only for an existing AssetManagerAssets
		// Id and Users UserID. Any other value makes the insert fail. Id is generated by IDENTITY
		// starting at 1. The existence check matches the table name only.
		Execute.Sql(
			"""
			IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AssetsLog')
			BEGIN
			    CREATE TABLE [AssetsLog]
			    (
			        [Id]            int IDENTITY(1, 1)  NOT NULL PRIMARY KEY,
			        [AssetId]       int                 NOT NULL,
			        [UserId]        int                 NOT NULL,
			        [Comment]       nvarchar(max)       NOT NULL,
			        [ModifiedDate]  datetime2           NOT NULL,
			        FOREIGN KEY (AssetId)   REFERENCES [AssetManagerAssets] (Id),
			        FOREIGN KEY (UserId)    REFERENCES [Users] (UserID)
			    )
			END
			GO
			""");
	}

	public override void Down()
	{
		throw new NotSupportedException();
	}
}
