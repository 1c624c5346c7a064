/*
 * Switches providers 372 and 373 to the MySQL8 editor and splits each of their InternalAddress
 * values at the comma into a new Port property and the remaining host part.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3116, "MySQL 8 - multiple ServerNames with ports")]
    public class Migration3116 : Migration
    {
        public override void Up()
        {
            // The Port insert must run before the update, because it reads the combined value.
            // 'db.host,3306' is reversed, its dots are masked as &, and the comma becomes a dot,
            // so PARSENAME part 2 yields Port 3306 and part 1 yields 'db.host'. Without a comma,
            // Port is empty and the address is unchanged.
            Execute.Sql(@"
UPDATE [dbo].[Providers] SET EditorControl = 'MySQL8' WHERE [ProviderID] in (372, 373)
GO

Insert Into [dbo].[ServiceProperties]
SELECT 
	SP.ServiceID,
    PropertyName = 'Port',
	PropertyValue =  isnull(REPLACE(REVERSE(PARSENAME(REPLACE(REPLACE(REVERSE([PropertyValue]), '.', '&'), ',', '.'), 2)), '&', '.'), '')
FROM [dbo].[ServiceProperties] SP
	Join dbo.Services S on S.ServiceID = SP.ServiceID 
where PropertyName = 'InternalAddress' And S.ProviderID in (372, 373)
GO

UPDATE SP 
SET [PropertyValue] = isnull(REPLACE(REVERSE(PARSENAME(REPLACE(REPLACE(REVERSE([PropertyValue]), '.', '&'), ',', '.'), 1)), '&', '.'), '')
FROM [dbo].[ServiceProperties] SP
	Join dbo.Services S on S.ServiceID = SP.ServiceID 
where PropertyName = 'InternalAddress' And S.ProviderID in (372, 373)
GO
");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
