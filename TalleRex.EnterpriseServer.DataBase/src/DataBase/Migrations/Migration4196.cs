/*
 * Redefines the GetExchangeMailboxesSpaceReport procedure, which returns one row of mailbox
 * statistics per account of a given item, and includes each account's EnableArchiving value. Up
 * calls the private method below, which sends the complete procedure text through Execute.Sql.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4196, "#11502: return EnableArchiving from GetExchangeAccountsPaged proc")]
    public class Migration4196 : Migration
    {
        public override void Up()
        {
            AlterGetExchangeAccountsPaged();
        }

        public override void Down()
        {
        }

        private void AlterGetExchangeAccountsPaged()
        {
            // The inner joins mean statistics rows without a matching account, or accounts without
            // an organization row, are left out. IsO365Account takes the statistics value and
            // falls back to the account's value only when that is NULL. The OrganizationName
            // column carries eo.OrganizationID. SET NOCOUNT ON keeps row-count messages out of the
            // output.
            Execute.Sql(@"
            ALTER PROCEDURE [dbo].[GetExchangeMailboxesSpaceReport]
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
                    ea.EnableArchiving
                FROM [dbo].[ExchangeMailboxesStatistics] em
                INNER JOIN ExchangeAccountsDecrypted ea ON em.ExchangeAccountId = ea.AccountID
                INNER JOIN ExchangeOrganizations eo ON ea.ItemID = eo.ItemID
                WHERE ea.ItemID = @OrganizationId 

                EXEC CloseCYNEDEXKey
            END
        ");
        }
    }
}
