/*
 * Copies each asset's location link into TaggedItems and then removes the LocationId column from
 * AssetManagerAssets. Everything sits under a check that the column still exists, so once the
 * migration has run, a rerun does nothing.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4406, "#12789, [Documentation > Assets]  Move Users and Devices to Tags")]
    public class Migration4406 : Migration
    {
        /// <summary>
        /// The INSERT has no column list, so its seven values must follow the column order of
        /// TaggedItems itself. The inner join skips assets whose LocationId is NULL or has no
        /// matching location. The foreign key is dropped before the column because SQL Server
        /// refuses to drop a column that a constraint depends on.
        /// </summary>
        private const string Sql = @"-- Check the existence of the LocationId column in the AssetManagerAssets table
IF EXISTS (
    SELECT 1 
    FROM INFORMATION_SCHEMA.COLUMNS 
    WHERE TABLE_NAME = 'AssetManagerAssets' 
    AND COLUMN_NAME = 'LocationId'
    AND TABLE_SCHEMA = 'dbo'
)
BEGIN
    -- Create tags for the LocationId column
    INSERT INTO [dbo].[TaggedItems]
    SELECT
          A.[UserId]
          ,1 AS [TagType]
          ,L.ID AS [TagTypeId]
          ,7 AS [LinkedItemType]
          ,A.Id AS [LinkedItemId]
          ,GETUTCDATE() AS [CreatedDate]
          ,L.LocationName AS [TagTypeName]
    FROM [dbo].[AssetManagerAssets] AS A
    INNER JOIN [dbo].[OrganizationLocations] AS L ON A.[LocationId] = L.[ID]

    -- Remove the foreign key, if it exists
    IF EXISTS (
        SELECT 1 
        FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS 
        WHERE CONSTRAINT_NAME = 'FK_AssetManagerAssets_OrganizationLocations'
        AND TABLE_NAME = 'AssetManagerAssets'
        AND TABLE_SCHEMA = 'dbo'
    )
    BEGIN
        ALTER TABLE [dbo].[AssetManagerAssets] 
        DROP CONSTRAINT [FK_AssetManagerAssets_OrganizationLocations]
    END
    
    -- Deleting the LocationId column
    ALTER TABLE [dbo].[AssetManagerAssets] 
    DROP COLUMN [LocationId]
END
GO";

        public override void Up()
        {
            Execute.Sql(Sql);
        }

        public override void Down()
        { throw new NotImplementedException(); }
    }
}
