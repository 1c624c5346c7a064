/*
 * Renames the provider whose display name is exactly 'Remote Desktop Services Windows 2012/2016'
 * to 'Remote Desktop Services Windows 2012', and leaves rows with any other display name
 * unchanged.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2117, "RDS Windows 2012 description modified")]
    public class Migration2117 : Migration
    {
        public override void Down() => throw new NotImplementedException();

        public override void Up()
        {
            Execute.Sql(@"
UPDATE [Providers] SET [DisplayName] = 'Remote Desktop Services Windows 2012' WHERE [DisplayName] = 'Remote Desktop Services Windows 2012/2016';
GO
            ");
        }
    }
}
