/*
 * Redefines GetExchangeMailboxesSpaceReport again and adds the account's EnableArchiving flag as
 * the last result column. The procedure is dropped and created rather than altered, so the script
 * repeats the whole earlier column list and join logic unchanged.
 */
using FluentMigrator;

[Migration(4209, "#11502: EnableArchiving field from GetExchangeAccountsPaged proc")]
public class Migration4209 : Migration
{
    public override void Up()
    {
        AlterGetExchangeMailboxesSpaceReport();
    }

    public override void Down()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// The drop and the create run in separate batches split by GO, because CREATE PROCEDURE must
    /// be the first statement in its batch. Callers that read columns by position find every
    /// earlier column where it was, with EnableArchiving added after WhenCreated.
    /// </summary>
    private void AlterGetExchangeMailboxesSpaceReport()
    {
        // Rows still come only from mailboxes that have statistics, a matching account and an
        // organization, filtered on the account's ItemID. A NULL IsO365Account in the statistics
        // still falls back to the account's value.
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
                    em.WhenCreated,
                    ea.EnableArchiving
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
