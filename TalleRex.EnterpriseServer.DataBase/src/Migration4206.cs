/*
 * Drops the ForcedLegacyPages table if it exists, so the migration also runs on databases that
 * never had that table.
 */
using FluentMigrator;

[Migration(4206, "#11263: [Settings -> Forced Legacy Page] Remove \"Forced Legacy Page\" Post-Blazor Conversion")]
public class Migration4206 : Migration
{
    public override void Up()
    {
        Execute.Sql($@"IF EXISTS (SELECT * FROM sys.tables WHERE name = 'ForcedLegacyPages')
BEGIN
	DROP TABLE [dbo].[ForcedLegacyPages]
END
GO");
    }

    public override void Down()
    {
        throw new System.NotImplementedException();
    }
}
