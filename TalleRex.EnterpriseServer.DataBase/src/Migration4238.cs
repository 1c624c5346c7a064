/*
 * Recreates GetExchangeMailboxesSpaceReport with two more columns: the account's ItemID as
 * OrgItemId and its CreatedDate as AccountCreatedAt. Up hands off to the private helper, whose
 * single script drops any existing procedure and creates the new one. That script keeps the
 * earlier joins, the decryption key calls and the filter.
 */
using FluentMigrator;

[Migration(4238, "#11875: GetExchangeMailboxesSpaceReport. Added OrgItemId and CreatedDate to select")]
public class Migration4238 : Migration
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
        // OrgItemId comes right after OrganizationName and AccountCreatedAt comes last, so every
        // column after OrganizationName moves one place from the previous definition. The WHERE
        // clause filters on ea.ItemID, so OrgItemId always equals the argument: calling with
        // @OrganizationId = 5 returns 5 in every row. OrganizationName holds eo.OrganizationID.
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
