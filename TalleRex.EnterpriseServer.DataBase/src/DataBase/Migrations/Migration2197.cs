/*
 * Adds a PeerRoles module row, with empty text and 0 in its last two values, for each peer role in
 * PeerRoleModules that lacks a PeerRoles page.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2197, "Add Peer Roles to Peer Roles - Fix")]
    public class Migration2197 : Migration
    {
        public override void Up()
        {
            // The table variable numbers the roles from 1. The loop inserts one row per number and
            // stops when no row matches the next index.
            Execute.Sql(@"
DECLARE @index int
 DECLARE @list table(ID int IDENTITY(1,1),PRID int)
 SET @index=1
 INSERT INTO @list SELECT DISTINCT PeerRoleID FROM dbo.PeerRoleModules WHERE PeerRoleId not in (SELECT PeerRoleId FROM dbo.PeerRoleModules WHERE Page='PeerRoles')
 
IF (SELECT count(ID) FROM @list)>0
  BEGIN
    while(SELECT ID FROM @list WHERE ID=@index) is not null
      BEGIN
        INSERT INTO dbo.PeerRoleModules VALUES((SELECT PRID FROM @list WHERE ID=@index), N'PeerRoles', N'', 0)
        SET @index=@index+1
      END
  END
");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
