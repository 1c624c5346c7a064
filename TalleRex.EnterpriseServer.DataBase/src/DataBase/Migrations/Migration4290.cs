/*
 * Creates DeviceRemoteAccessUsers, a link table recording which Exchange accounts have remote
 * access to which devices.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4290, "#12247: [Org > Devices > Device Details] Add a new tab - Remote Access")]
    public class Migration4290 : Migration
    {
        public override void Up()
        {
            // Both foreign keys cascade, so deleting an account or a device removes its link rows;
            // the name check in sys.tables skips creation on a rerun.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'DeviceRemoteAccessUsers')
BEGIN
CREATE TABLE [dbo].[DeviceRemoteAccessUsers](
	[Id] [int] PRIMARY KEY IDENTITY(1,1) NOT NULL,
	[AccountId] [int] NOT NULL,
	[DeviceId] [int]  NOT NULL,
	FOREIGN KEY([AccountID]) REFERENCES [dbo].[ExchangeAccounts] ([AccountID]) ON DELETE CASCADE,
	FOREIGN KEY([DeviceId]) REFERENCES [dbo].[Device] ([ID]) ON DELETE CASCADE
)
END
GO");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
