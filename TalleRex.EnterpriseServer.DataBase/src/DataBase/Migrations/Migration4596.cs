/*
 * Adds an ArchiveMailbox resource group that depends on ExchangeOnline, plus two archive storage
 * limits as its children and three mailbox storage limits as children of ExchangeOnline. The links
 * use the DependOfId and ParentId columns from migration 4595, which runs first by version order.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4596, "#13345. Add Archive Mailbox Support to Office 365 Offers")]

public class Migration4596 : Migration
{
	public override void Up()
	{
		// The check on ArchiveMailbox alone makes all six inserts run together or not at all.
		// ArchiveMailbox is inserted first because the next two inserts look up its ID. A missing
		// parent row makes the subquery return NULL, so the link column stays NULL.
		Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM O365ResourceGroups WHERE Name = 'ArchiveMailbox')
BEGIN
    insert into O365ResourceGroups ([Name], DependOfId) values ('ArchiveMailbox', (select ID from O365ResourceGroups where [Name]='ExchangeOnline'))
    insert into O365ResourceGroups ([Name], ParentId) values ('ArchiveStorageLimit50GB', (select ID from O365ResourceGroups where [Name]='ArchiveMailbox'))
    insert into O365ResourceGroups ([Name], ParentId) values ('ArchiveStorageLimit1d5TB', (select ID from O365ResourceGroups where [Name]='ArchiveMailbox'))
    insert into O365ResourceGroups ([Name], ParentId) values ('MailboxStorageLimit50GB', (select ID from O365ResourceGroups where [Name]='ExchangeOnline'))
    insert into O365ResourceGroups ([Name], ParentId) values ('MailboxStorageLimit100GB', (select ID from O365ResourceGroups where [Name]='ExchangeOnline'))
    insert into O365ResourceGroups ([Name], ParentId) values ('MailboxStorageLimit2GB', (select ID from O365ResourceGroups where [Name]='ExchangeOnline'))
END
GO
");
	}
	public override void Down()
	{
		throw new System.NotSupportedException();
	}
}
