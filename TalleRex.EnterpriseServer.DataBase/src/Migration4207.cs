/*
 * Replaces the GetExchangeMailboxesSpaceReport stored procedure, which returns mailbox space
 * statistics for one organization, joined to each account and its organization. Up calls the
 * private helper, whose single SQL script drops any existing procedure and creates it again.
 */
using FluentMigrator;

[Migration(4207, "#11696: Mailboxes Space Report - ConnectWise Integration. Step 2. Create a new CW ticket")]
public class Migration4207 : Migration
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
        // CREATE PROCEDURE must start its own batch, so GO separates it from the DROP. ANSI_NULLS
        // and QUOTED_IDENTIFIER are set first because SQL Server stores them with the procedure.
        // Reads of ExchangeAccountsDecrypted run between OpenCYNEDEXKey and CloseCYNEDEXKey.
        // IsO365Account takes the statistics value and falls back to the account's value when that
        // is NULL, so NULL and 1 give 1. The inner joins drop any mailbox without a matching
        // account or organization row.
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
                    ,em.ArchiveDatabase
                    ,em.ArchiveSizeInBytes
                    ,em.RetentionPolicy,
                    ea.AccountType,
                    ea.IgnoreOversizedMailboxCondition,
                    em.WhenCreated
                FROM [dbo].[ExchangeMailboxesStatistics] em
                INNER JOIN ExchangeAccountsDecrypted ea ON em.ExchangeAccountId = ea.AccountID
                INNER JOIN ExchangeOrganizations eo ON ea.ItemID = eo.ItemID
                WHERE ea.ItemID = @OrganizationId 

                EXEC CloseCYNEDEXKey
            END
            GO
        ");
    }
}
