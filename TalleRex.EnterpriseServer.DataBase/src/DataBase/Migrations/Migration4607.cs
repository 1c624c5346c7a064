/*
 * Adds the tables for signature template groups. EmailSignatureGroups holds named groups per
 * OrgItemId, and two link tables attach Exchange accounts and email signatures to a group. Each
 * table is created only when no table of that name exists. The group table is created first
 * because both link tables reference it.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4607, "[Organization > Exchange Online] Transition to Signature Template Groups")]
    public class Migration4607 : Migration
    {
        public override void Up()
        {
            CreateSignatureGroupsTable();
            CreateEmailSignatureGroupAccountsTable();
            CreateEmailSignatureGroupSignaturesTable();
        }

        /// <summary>
        /// Id is an identity starting at 1, and OrgItemId is required but carries no foreign key.
        /// </summary>
        private void CreateSignatureGroupsTable()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'EmailSignatureGroups')
BEGIN
    CREATE TABLE [dbo].[EmailSignatureGroups] (
        [Id] INT PRIMARY KEY IDENTITY(1,1) NOT NULL,
        [Name] NVARCHAR(255) NOT NULL,
        [Description] NVARCHAR(500) NULL,
        [OrgItemId] INT NOT NULL
    );
END
GO");
        }

        /// <summary>
        /// The composite key stops an account from being linked to the same group twice. Deleting
        /// either the group or the ExchangeAccounts row removes the link through the cascading
        /// foreign keys.
        /// </summary>
        private void CreateEmailSignatureGroupAccountsTable()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'EmailSignatureGroupAccounts')
BEGIN
    CREATE TABLE [dbo].[EmailSignatureGroupAccounts] (        
        [EmailSignatureGroupId] INT NOT NULL,
        [AccountId] INT NOT NULL,
        CONSTRAINT [PK_EmailSignatureGroupAccounts] PRIMARY KEY CLUSTERED 
	    (
		    [EmailSignatureGroupId] ASC,
		    [AccountId] ASC
	    ),
        FOREIGN KEY([EmailSignatureGroupId]) REFERENCES [dbo].[EmailSignatureGroups] ([Id]) ON DELETE CASCADE,
        FOREIGN KEY([AccountId]) REFERENCES [dbo].[ExchangeAccounts] ([AccountId]) ON DELETE CASCADE
    );
END
GO");
        }

        /// <summary>
        /// This table has the same shape as the account links, but it points at EmailSignatures,
        /// which must already exist for its foreign key to be created.
        /// </summary>
        private void CreateEmailSignatureGroupSignaturesTable()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'EmailSignatureGroupSignatures')
BEGIN
    CREATE TABLE [dbo].[EmailSignatureGroupSignatures] (        
        [EmailSignatureGroupId] INT NOT NULL,
        [EmailSignatureId] INT NOT NULL,
        CONSTRAINT [PK_EmailSignatureGroupSignatures] PRIMARY KEY CLUSTERED 
	    (
		    [EmailSignatureGroupId] ASC,
		    [EmailSignatureId] ASC
	    ),
        FOREIGN KEY([EmailSignatureGroupId]) REFERENCES [dbo].[EmailSignatureGroups] ([Id]) ON DELETE CASCADE,
        FOREIGN KEY([EmailSignatureId]) REFERENCES [dbo].[EmailSignatures] ([Id]) ON DELETE CASCADE
    );
END
GO");
        }

        public override void Down()
        {
        }
    }
}
