/*
 * Replaces the stored display text 'No Managed Code (ASP.NET 5+)' with 'No Managed Code (ASP.NET
 * Core)' in both ServiceDefaultProperties and ServiceProperties. A row matches only when its whole
 * PropertyValue equals the old text.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3321, "#7226. Rename Asp No Managed Code Display Name")]
    public class Migration3321 : Migration
    {
        public override void Up()
        {
            // The IF EXISTS guards only skip an update that would touch no rows. The new value is
            // written as a Unicode literal.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM ServiceDefaultProperties WHERE PropertyValue = 'No Managed Code (ASP.NET 5+)')
	UPDATE ServiceDefaultProperties
	SET PropertyValue = N'No Managed Code (ASP.NET Core)'
	WHERE PropertyValue = 'No Managed Code (ASP.NET 5+)'
GO

IF EXISTS (SELECT * FROM ServiceProperties WHERE PropertyValue = 'No Managed Code (ASP.NET 5+)')
	UPDATE ServiceProperties
	SET PropertyValue = N'No Managed Code (ASP.NET Core)'
	WHERE PropertyValue = 'No Managed Code (ASP.NET 5+)'
GO
            ");
        }

        public override void Down()
        {
        }
    }
}
