/*
 * Adds a foreign key from ExchangeAccounts.PeerId to Users.UserId with ON DELETE SET NULL, so
 * deleting a user clears PeerId on the accounts that pointed to it. The ALTER fails if an existing
 * PeerId has no matching user.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4046, "#10915. Add FK for PeerId (ExchangeAccounts) -> UserId (Users)")]
    public class Migration4046 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
ALTER TABLE [dbo].[ExchangeAccounts]
ADD CONSTRAINT FK_ExchangeAccounts_Users_PeerId
FOREIGN KEY (PeerId)
REFERENCES [dbo].[Users](UserId) 
ON DELETE SET NULL;
");
        }

        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
