/*
 * Recreates GetExchangeMailboxesSpaceReport with IsOpenTicketExist, a bit that shows whether the
 * mailbox has an open oversized-mailbox ticket row. Up calls the private helper, which drops and
 * recreates the procedure in one script. The script keeps every earlier column, join and filter
 * and adds the new column last.
 */
using FluentMigrator;

[Migration(4240, "#11875: GetExchangeMailboxesSpaceReport. Define if need to include mailbox on report based on open ticket exists")]
public class Migration4240 : Migration
{
    public override void Up()
    {
        AlterGetExchangeMailboxesSpaceReport();
    }

    public override void Down()
    {
        throw new System.NotImplementedException();
    }

    private void AlterGetExchangeMailboxesSpaceReport()
    {
        // The subquery takes only rows with IsTicketClosed = 0 and groups them by ItemId and
        // ExchangeAccountId, so each mailbox matches at most one row and the LEFT JOIN never
        // duplicates report rows. A match needs both the organization and the account. Two open
        // rows for account 7 collapse into one and give 1. An account with only closed rows finds
        // no match, so ISNULL turns the missing ForceInclude into 0 and CAST returns it as BIT.
        Execute.Sql(@"
            IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeMailboxesSpaceReport')
            DROP PROCEDURE [dbo].[GetExchangeMailboxesSpaceReport]
            GO

            SET ANSI_NULLS ON
            GO
            SET QUOTED_IDENTIFIER ON
            GO
            CREATE PROCEDURE [dbo].[GetExchangeMailboxesSpaceReport]
            (
                @OrganizationId int 
            )
            AS

            BEGIN
                SET NOCOUNT ON;

                EXEC OpenCYNEDEXKey

                SELECT 
                    em.[ExchangeAccountId]
                    ,em.TotalSizeInBytes as [UsageSizeInBytes]
                    ,em.[LimitSizeInBytes]
                    ,ea.DisplayName
                    ,ea.PrimaryEmailAddress
                     ,(CASE 
                        WHEN em.IsO365Account IS NULL THEN ea.IsO365Account
                        ELSE em.IsO365Account
                    END) AS IsO365Account
                    ,eo.OrganizationID AS OrganizationName
                    ,ea.ItemID AS OrgItemId
                    ,em.ArchiveDatabase
                    ,em.ArchiveSizeInBytes
                    ,em.RetentionPolicy
                    ,ea.AccountType
                    ,ea.IgnoreOversizedMailboxCondition
                    ,em.WhenCreated
                    ,ea.EnableArchiving
                    ,ea.CreatedDate as AccountCreatedAt
                    ,CAST(isnull(cw.ForceInclude, 0) AS BIT) AS IsOpenTicketExist
                FROM [dbo].[ExchangeMailboxesStatistics] em
                INNER JOIN ExchangeAccountsDecrypted ea ON em.ExchangeAccountId = ea.AccountID
                INNER JOIN ExchangeOrganizations eo ON ea.ItemID = eo.ItemID
                LEFT JOIN (
                    SELECT ItemId, ExchangeAccountId, 1 as ForceInclude FROM ConnectWiseOversizedMailbox 
                    WHERE IsTicketClosed = 0
                    GROUP BY ItemId, ExchangeAccountId
                ) cw ON cw.ItemId = ea.ItemID AND cw.ExchangeAccountId = em.ExchangeAccountId
                WHERE ea.ItemID = @OrganizationId 

                EXEC CloseCYNEDEXKey
            END
            GO
        ");
    }
}
