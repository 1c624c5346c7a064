/*
 * Adds an [Order] column to asset type properties and fills it with 1-based positions within each
 * asset type, ranked by Id. For example, a type with property Ids 10, 12 and 17 gets Orders 1, 2
 * and 3.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4114, "11276: [Assets] Implement Drag-and-Drop Ordering for Asset Type Properties")]
public class Migration4114 : Migration
{
	public override void Up()
	{
		// GO ends the batch after the ALTER, because a batch is compiled as a whole and the UPDATE
		// could not refer to a column added in the same batch.
		Execute.Sql(@"IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'AssetManagerAssetTypeProperties' AND COLUMN_NAME='Order')
BEGIN
	ALTER TABLE AssetManagerAssetTypeProperties ADD [Order] int NOT NULL DEFAULT(0);
END
GO

UPDATE AssetManagerAssetTypeProperties
SET [Order] = PTT.[Order]
FROM AssetManagerAssetTypeProperties
INNER JOIN (SELECT Id, ROW_NUMBER() OVER (PARTITION BY PT.AssetTypeId ORDER BY Id) AS [Order]
                    FROM AssetManagerAssetTypeProperties PT) AS PTT ON PTT.ID = AssetManagerAssetTypeProperties.ID
GO");
	}

    public override void Down()
    {
    }
}
