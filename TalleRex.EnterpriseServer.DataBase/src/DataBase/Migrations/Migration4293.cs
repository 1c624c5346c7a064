/*
 * Creates the Applications catalogue, holding a name, version and vendor per row, and the
 * ApplicationsDevices table that pairs applications with devices.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4293, "#12256: [Settings > Devices] Step 1. Implement for Unwanted Apps, All Applications list table in the DB and CP")]
    public class Migration4293 : Migration
    {
        public override void Up()
        {
            // ApplicationsDevices has a composite primary key, so each application and device pair
            // can appear only once, stored clustered by ApplicationId then DeviceId. Each table is
            // created only if no table of that name exists.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'Applications')
BEGIN
	CREATE TABLE [dbo].[Applications](
		[Id] [INT] IDENTITY(1,1) NOT NULL,
		[Name] [NVARCHAR](512) NOT NULL,
		[Version] [NVARCHAR](256) NOT NULL,
        [Vendor] [NVARCHAR](512) NOT NULL,
	 CONSTRAINT [PK_Applications] PRIMARY KEY CLUSTERED 
		(
			[Id] ASC
		)
	)
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'ApplicationsDevices')
BEGIN
CREATE TABLE [dbo].[ApplicationsDevices](
	[ApplicationId] [INT] NOT NULL,
	[DeviceId] [INT] NOT NULL,
 CONSTRAINT [PK_ApplicationsDevices] PRIMARY KEY CLUSTERED 
	(
		[ApplicationId] ASC,
		[DeviceId] ASC
	)
)
END
GO
");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
