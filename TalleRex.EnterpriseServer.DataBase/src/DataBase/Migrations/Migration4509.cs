/*
 * Gives StorageSpaceFolders an UpdatedAt column and a trigger that stamps it whenever rows change,
 * then drops the GetEnterpriseFoldersFast procedure if present.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4509, "#13343: Optimize using of GetEnterpriseFoldersFast")]
    public class Migration4509 : Migration
    {
        public override void Up()
        {
            // The trigger is dropped and recreated so reruns work, and GO puts CREATE TRIGGER
            // first in its batch, as T-SQL requires. The trigger's own UPDATE sets UpdatedAt, so a
            // nested firing sees UPDATE(UpdatedAt) true and stops. An outside update that sets
            // UpdatedAt explicitly keeps its value.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'StorageSpaceFolders' and COLUMN_NAME = 'UpdatedAt')
BEGIN
	ALTER TABLE [dbo].StorageSpaceFolders ADD UpdatedAt DATETIME NOT NULL DEFAULT GETDATE();
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE [object_id] = OBJECT_ID(N'[dbo].[Trigger_StorageSpaceFolders_AfterUpdate]')
               AND [type] = 'TR')
BEGIN
	DROP TRIGGER [dbo].Trigger_StorageSpaceFolders_AfterUpdate;
END
GO

CREATE TRIGGER Trigger_StorageSpaceFolders_AfterUpdate
   ON dbo.StorageSpaceFolders
   AFTER UPDATE
AS
BEGIN
    SET NOCOUNT ON;
    
    -- Only update rows where UpdatedAt wasn't part of this update operation
    IF NOT(UPDATE(UpdatedAt))  -- This prevents recursion
    BEGIN
        UPDATE t
        SET UpdatedAt = GETDATE()
        FROM dbo.StorageSpaceFolders t
        INNER JOIN inserted i ON t.Id = i.Id;
    END
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetEnterpriseFoldersFast')
DROP PROCEDURE GetEnterpriseFoldersFast
GO
");
        }

        public override void Down()
        {
        }
    }
}
