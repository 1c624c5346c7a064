/*
 * Redefines the GetExchangeOrganizationStatistics procedure, which returns one row of counts and
 * storage totals for the Exchange organization given by @ItemID. Archive storage is worked out
 * first into @ARCHIVESIZE. Then one of two SELECTs runs; they are identical in every count column
 * and differ only in whether UsedDiskSpace and UsedLitigationHoldSpace take the MIN or the SUM
 * over the mailbox plans joined to the organization's accounts.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3180, "#4160 Mailbox - wrong quota check")]
    public class Migration3180 : Migration
    {
        /// <summary>
        /// Up only alters the procedure, so GetExchangeOrganizationStatistics must already exist or
        /// ALTER PROCEDURE fails. UsedLitigationHoldSpace reads RecoverableItemsSpace only from
        /// plans with AllowLitigationHold = 1, yet it follows the MIN-or-SUM choice made from
        /// MailboxSizeMB, so its own values never pick the branch. CreatedMailboxes skips accounts
        /// with AccountStatus 7, while the other counts include every status.
        /// </summary>
        public override void Up()
        {
            // @ARCHIVESIZE is -1 when any archiving-enabled account of types 1, 5, 6 or 10 has a
            // plan with ArchiveSizeMB -1; otherwise it is the SUM of those plans' sizes, which is
            // NULL when no account qualifies. The branch is chosen the same way from
            // MailboxSizeMB. If any plan holds -1, MIN returns that -1 whenever no other size is
            // below it: sizes 500, -1 and 1000 give -1 where SUM would give 1499. Without a -1,
            // plans are summed once per account, so two accounts on a 2048 MB plan give 4096.
            Execute.Sql(
                @"
ALTER PROCEDURE[dbo].[GetExchangeOrganizationStatistics]
                (
                    @ItemID int
                )
                AS
                
                DECLARE @ARCHIVESIZE INT
                IF -1 in (SELECT B.ArchiveSizeMB FROM ExchangeAccounts AS A INNER JOIN ExchangeMailboxPlans AS B ON A.MailboxPlanId = B.MailboxPlanId WHERE A.ItemID= @ItemID AND A.AccountType in (1, 5, 6, 10) And isnull(A.EnableArchiving,0) = 1)
                	BEGIN
                		SET @ARCHIVESIZE = -1
                	END
                ELSE
                	BEGIN
                		SET @ARCHIVESIZE = (SELECT SUM(B.ArchiveSizeMB) FROM ExchangeAccounts AS A INNER JOIN ExchangeMailboxPlans AS B ON A.MailboxPlanId = B.MailboxPlanId WHERE A.ItemID= @ItemID AND A.AccountType in (1, 5, 6, 10) AND isnull(A.EnableArchiving,0) = 1)
                	END
                
                IF -1 IN(SELECT B.MailboxSizeMB FROM ExchangeAccounts AS A INNER JOIN ExchangeMailboxPlans AS B ON A.MailboxPlanId = B.MailboxPlanId WHERE A.ItemID= @ItemID AND A.AccountType in (1, 5, 6, 10))
                	BEGIN
                		SELECT
                			(SELECT COUNT(*) FROM ExchangeAccounts WHERE (AccountType = 1 OR AccountType = 5 OR AccountType = 6) AND ItemID = @ItemID AND AccountStatus != 7) AS CreatedMailboxes,
                			(SELECT COUNT(*) FROM ExchangeAccounts WHERE(AccountType = 1 OR AccountType = 5 OR AccountType = 6) AND EnableArchiving = 1 AND ItemID = @ItemID) AS CreatedArchivingMailboxes,
                			(SELECT COUNT(*) FROM ExchangeAccounts WHERE(AccountType = 10) AND ItemID = @ItemID) AS CreatedSharedMailboxes,
                			(SELECT COUNT(*) FROM ExchangeAccounts WHERE(AccountType = 5 OR AccountType = 6) AND ItemID = @ItemID) AS CreatedResourceMailboxes,
                			(SELECT COUNT(*) FROM ExchangeAccounts WHERE AccountType = 2 AND ItemID = @ItemID) AS CreatedContacts,
                			(SELECT COUNT(*) FROM ExchangeAccounts WHERE AccountType = 3 AND ItemID = @ItemID) AS CreatedDistributionLists,
                			(SELECT COUNT(*) FROM ExchangeAccounts WHERE JournalingRuleId is not NULL AND ItemID = @ItemID) AS CreatedJournalingRules,
                			(SELECT COUNT(*) FROM ExchangeAccounts WHERE AccountType = 4 AND ItemID = @ItemID) AS CreatedPublicFolders,
                			(SELECT COUNT(*) FROM ExchangeOrganizationDomains WHERE ItemID = @ItemID) AS CreatedDomains,
                			(SELECT MIN(B.MailboxSizeMB) FROM ExchangeAccounts AS A INNER JOIN ExchangeMailboxPlans AS B ON A.MailboxPlanId = B.MailboxPlanId WHERE A.ItemID = @ItemID AND A.AccountType in (1, 5, 6, 10)) AS UsedDiskSpace,
                			(SELECT MIN(B.RecoverableItemsSpace) FROM ExchangeAccounts AS A INNER JOIN ExchangeMailboxPlans AS B ON A.MailboxPlanId = B.MailboxPlanId WHERE A.ItemID = @ItemID AND A.AccountType in (1, 5, 6, 10) AND B.AllowLitigationHold = 1) AS UsedLitigationHoldSpace,
                			 @ARCHIVESIZE AS UsedArchingStorage
                	END
                ELSE
                	BEGIN
                		SELECT
                			(SELECT COUNT(*) FROM ExchangeAccounts WHERE (AccountType = 1 OR AccountType = 5 OR AccountType = 6) AND ItemID = @ItemID AND AccountStatus != 7) AS CreatedMailboxes,
                			(SELECT COUNT(*) FROM ExchangeAccounts WHERE(AccountType = 1 OR AccountType = 5 OR AccountType = 6) AND EnableArchiving = 1 AND ItemID = @ItemID) AS CreatedArchivingMailboxes,
                			(SELECT COUNT(*) FROM ExchangeAccounts WHERE(AccountType = 10) AND ItemID = @ItemID) AS CreatedSharedMailboxes,
                			(SELECT COUNT(*) FROM ExchangeAccounts WHERE(AccountType = 5 OR AccountType = 6) AND ItemID = @ItemID) AS CreatedResourceMailboxes,
                			(SELECT COUNT(*) FROM ExchangeAccounts WHERE AccountType = 2 AND ItemID = @ItemID) AS CreatedContacts,
                			(SELECT COUNT(*) FROM ExchangeAccounts WHERE AccountType = 3 AND ItemID = @ItemID) AS CreatedDistributionLists,
                			(SELECT COUNT(*) FROM ExchangeAccounts WHERE JournalingRuleId is not NULL AND ItemID = @ItemID) AS CreatedJournalingRules,
                			(SELECT COUNT(*) FROM ExchangeAccounts WHERE AccountType = 4 AND ItemID = @ItemID) AS CreatedPublicFolders,
                			(SELECT COUNT(*) FROM ExchangeOrganizationDomains WHERE ItemID = @ItemID) AS CreatedDomains,
                			(SELECT SUM(B.MailboxSizeMB) FROM ExchangeAccounts AS A INNER JOIN ExchangeMailboxPlans AS B ON A.MailboxPlanId = B.MailboxPlanId WHERE A.ItemID = @ItemID AND A.AccountType in (1, 5, 6, 10)) AS UsedDiskSpace,
                			(SELECT SUM(B.RecoverableItemsSpace) FROM ExchangeAccounts AS A INNER JOIN ExchangeMailboxPlans AS B ON A.MailboxPlanId = B.MailboxPlanId WHERE A.ItemID = @ItemID AND A.AccountType in (1, 5, 6, 10) AND B.AllowLitigationHold = 1) AS UsedLitigationHoldSpace,
                			 @ARCHIVESIZE AS UsedArchingStorage
                	END
GO");
        }

        public override void Down()
        {
        }
    }
}
