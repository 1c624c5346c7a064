/*
 * Adds a required integer UserId column to AssetManagerArchivedAssets and sets it to 0 on every
 * row that already exists.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
  [Migration(4577, "#13021 Add UserId for deleted assets")]
  public class Migration4577 : Migration
  {
    public override void Up()
    {
      // Each step runs through EXEC so it compiles only after the previous step has run, because a
      // plain UPDATE naming a column that does not exist yet would stop the whole batch from
      // compiling. Filling in 0 first lets the NOT NULL change succeed.
      Execute.Sql(
        @"
                IF NOT EXISTS (
                    SELECT *
                    FROM information_schema.columns
                    WHERE TABLE_NAME = 'AssetManagerArchivedAssets'
                      AND COLUMN_NAME = 'UserId'
                )
                BEGIN
                    EXEC('ALTER TABLE [dbo].[AssetManagerArchivedAssets] ADD [UserId] INT NULL;');

                    EXEC('UPDATE [dbo].[AssetManagerArchivedAssets] SET [UserId] = 0;');

                    EXEC('ALTER TABLE [dbo].[AssetManagerArchivedAssets] ALTER COLUMN [UserId] INT NOT NULL;');
                END
                GO
            ");
    }

    public override void Down()
    {
      throw new NotImplementedException();
    }
  }
}
