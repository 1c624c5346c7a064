/*
 * Creates the PamRequestEntraRoles table, unless information_schema already lists columns for it.
 * The table stores a role ID and display name for each privileged access request, and its
 * cascading foreign key removes these rows with their request. It then redefines
 * GetExchangeAccountByAccountNameWithoutItemId so that it looks up accounts across all items by a
 * hash of the supplied name.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4056, "#10588: Add PIM features to PAM workflow")]
public class Migration4056 : Migration
{
    public override void Up()
	{
        // The procedure lowercases the input before hashing, so the input's case never changes the
        // hash. It matches either the UPN hash or the primary email hash, so more than one account
        // can be returned. The CYNEDEX key is opened before reading the decrypted view and closed
        // afterwards.
        Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'PamRequestEntraRoles')
BEGIN
	CREATE TABLE [dbo].[PamRequestEntraRoles](
		[Id] [int] IDENTITY(1,1) NOT NULL PRIMARY KEY,
		[RoleId] [nvarchar](36) NOT NULL,
		[PAMRequestId] [int] NOT NULL,
		[DisplayNameHistory] [nvarchar](256) NOT NULL
	)
	ALTER TABLE [dbo].[PamRequestEntraRoles]  WITH CHECK ADD  CONSTRAINT [FK_PamRequestEntraRoles_PrivilegedAccessManagementRequest] FOREIGN KEY([PAMRequestId])
	REFERENCES [dbo].[PrivilegedAccessManagementRequest] ([Id])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[PamRequestEntraRoles] CHECK CONSTRAINT [FK_PamRequestEntraRoles_PrivilegedAccessManagementRequest]

END
GO

ALTER PROCEDURE [dbo].[GetExchangeAccountByAccountNameWithoutItemId] 
(
	@UserPrincipalName nvarchar(300)
)
AS
EXEC OpenCYNEDEXKey

DECLARE @upnHash varbinary(64)
SET @upnHash = dbo.CYNEDEXHash(LOWER(@UserPrincipalName))

SELECT
	E.AccountID,
	E.ItemID,
	E.AccountType,
	E.AccountName,
	E.DisplayName,
	E.PrimaryEmailAddress,
	E.MailEnabledPublicFolder,
	E.MailboxManagerActions,
	E.SamAccountName,
	E.MailboxPlanId,
	P.MailboxPlan,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.ArchivingMailboxPlanID, 
	AP.MailboxPlan as 'ArchivingMailboxPlan',
	E.EnableArchiving,
	E.AzureObjectId
FROM
	ExchangeAccountsDecrypted AS E
LEFT OUTER JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId	
LEFT OUTER JOIN ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
WHERE
	E.UserPrincipalNameHash = @upnHash OR E.PrimaryEmailAddressHash = @upnHash

EXEC CloseCYNEDEXKey
RETURN
GO

");
    }

    /// <summary>
    /// Down throws, so none of these changes can be reverted.
    /// </summary>
    public override void Down()
    {
        throw new NotSupportedException();
    }
}
