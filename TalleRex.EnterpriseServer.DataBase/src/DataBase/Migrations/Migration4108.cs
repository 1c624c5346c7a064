/*
 * Gives every row in PeerRoles a Devices/UserlessKeyExpiration module entry with AccessType 1. If
 * any role already has that entry, nothing is inserted for any role.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4108, "#11458: [Organizations > Devices] Expand the the Userless Key Functionality")]
public class Migration4108 : Migration
{
	public override void Up()
	{
		Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM PeerRoleModules WHERE Control='UserlessKeyExpiration' AND Page ='Devices')
BEGIN 
insert into PeerRoleModules (PeerRoleId, Page, Control, AccessType)
select Id, 'Devices', 'UserlessKeyExpiration', 1 FROM PeerRoles 
END
");
	}

    public override void Down()
    {
    }
}
