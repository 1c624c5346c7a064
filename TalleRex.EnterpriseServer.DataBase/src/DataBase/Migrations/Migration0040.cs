/*
 * Replaces the foreign key on PeerInvitations with User_PeerInvitations_Cascade, so deleting a
 * Users row also deletes that user's invitations.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(40, "PeerInvitation add cascade delete FK")]
    public class Migration0040 : Migration
    {
        public override void Up()
        {
            // The current key name is read from sys.foreign_keys, and RETURN ends the batch when
            // the cascade key is already there. The drop goes through EXEC because the constraint
            // name is only known at run time.
            this.Execute.Sql(
                @"
IF EXISTS (SELECT * FROM sys.tables WHERE name = 'PeerInvitations')
BEGIN

DECLARE @FkName NVARCHAR(700)
SET @FkName = (SELECT name FROM sys.foreign_keys WHERE parent_object_id = object_id('PeerInvitations'))
IF @FkName = 'User_PeerInvitations_Cascade'
BEGIN
	RETURN;
END

EXEC('ALTER TABLE dbo.PeerInvitations DROP CONSTRAINT ' + @FkName)

ALTER TABLE dbo.PeerInvitations
ADD CONSTRAINT User_PeerInvitations_Cascade
FOREIGN KEY (UserId) REFERENCES dbo.Users(UserID) ON DELETE CASCADE

END
");
        }

        public override void Down()
        {
            // The old constraint is not recreated on rollback.
            throw new NotSupportedException();
        }
    }
}
