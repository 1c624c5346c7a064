/*
 * Makes VmTemplates.HostingAddonId nullable while keeping a foreign key from it to
 * HostingPlans.PlanID, so a template row can hold no hosting add-on.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [FluentMigrator.Migration(4572, "#13361 [Settings - VM Templates] VM Template creation fails without Hosting Add-On – add “None” option to dropdown")]
    public class Migration4572 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // The whole change runs only while the column is still NOT NULL, so a second run does
            // nothing. SQL Server will not alter a column that a foreign key uses, so the key to
            // HostingPlans is first found by name in sys.foreign_keys and dropped through dynamic
            // SQL, with QUOTENAME bracketing the name. It is then re-created under a fixed name
            // after ALTER COLUMN; a NULL HostingAddonId is not checked against HostingPlans. If
            // several keys lead from VmTemplates to HostingPlans, the SELECT assignment keeps one
            // name, and only that key is dropped.
            this.Execute.Sql(@"
                DECLARE @fkName NVARCHAR(255);
                DECLARE @dropSql NVARCHAR(MAX);

                IF EXISTS (
                    SELECT 1 FROM sys.columns 
                    WHERE object_id = OBJECT_ID('VmTemplates')
                      AND name = 'HostingAddonId'
                      AND is_nullable = 0
                )
                BEGIN
                    SELECT @fkName = fk.name
                    FROM sys.foreign_keys fk
                    JOIN sys.tables t ON fk.parent_object_id = t.object_id
                    WHERE t.name = 'VmTemplates'
                      AND fk.referenced_object_id = OBJECT_ID('HostingPlans');

                    IF @fkName IS NOT NULL
                    BEGIN
                        SET @dropSql = N'ALTER TABLE [VmTemplates] DROP CONSTRAINT ' + QUOTENAME(@fkName);
                        EXEC(@dropSql);
                    END

                    ALTER TABLE [VmTemplates] ALTER COLUMN [HostingAddonId] INT NULL;

                    EXEC('ALTER TABLE [VmTemplates]
                          ADD CONSTRAINT [FK_VmTemplates_HostingPlans_HostingAddonId]
                          FOREIGN KEY ([HostingAddonId])
                          REFERENCES [HostingPlans]([PlanID])
                          ON DELETE NO ACTION
                          ON UPDATE NO ACTION');
                END
            ");
        }

        public override void Down()
        {
        }
    }
}
