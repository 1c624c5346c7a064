using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Ecommerce;
using Xunit;

namespace TalleRex.EnterpriseServer.Code.Tests
{
    public class EcomBillingModelTests
    {
        [Fact]
        public void An_empty_azure_backup_report_policy_takes_the_portal_defaults_and_set_values_win()
        {
            var settings = new UserSettings();
            var policy = new AzureBackupPolicy(settings);
            Assert.Equal(10, policy.MaxLastSeenDaysCount);
            Assert.Equal(1, policy.MinRestorePointsCount);
            Assert.Equal(10, policy.MaxDiskLastSeenDaysCount);
            Assert.Equal(1, policy.MinDiskRestorePointsCount);
            Assert.Equal(0, policy.MinSqlRetentionDaysCount);
            Assert.Equal(0, policy.MinStorageRestorableDaysCount);

            settings[UserSettings.AZURE_BACKUP_REPORT_POLICY_MAX_LAST_SEEN_DAYS_COUNT] = "3";
            settings[UserSettings.AZURE_BACKUP_REPORT_POLICY_MIN_SQL_RETENTION_DAYS_COUNT] = "7";
            policy = new AzureBackupPolicy(settings);
            Assert.Equal(3, policy.MaxLastSeenDaysCount);
            Assert.Equal(7, policy.MinSqlRetentionDaysCount);
        }

        [Fact]
        public void A_cloned_policy_keeps_an_item_override_to_itself()
        {
            var policy = new AzureBackupPolicy(new UserSettings());
            var local = policy.Clone();
            local.MinSqlRetentionDaysCount = 30;
            Assert.Equal(0, policy.MinSqlRetentionDaysCount);
            Assert.Equal(10, local.MaxLastSeenDaysCount);
        }

        [Fact]
        public void A_billing_row_carries_the_policy_days_set_after_reading()
        {
            var se = new SubscriptionExt { Id = 5, UserId = 2, PaymentProfileType = default };
            se.SetPreBillDays(2.5);
            se.SetBillThruDays(14);
            Assert.Equal(2.5, se.PreBillDays);
            Assert.Equal(14, se.BillThruDays);
        }
    }
}
