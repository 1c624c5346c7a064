/*
 * Loads one user's "AzurePolicy" settings once, in the constructor, and turns them into typed
 * values. Most values are read by position from the ';'-separated "AzureBillingPolicy" setting, at
 * positions 0, 1, 3, 5, 8, 10 and 11. Each property reads the cached settings object again every
 * time it is accessed.
 */
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Azure;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.AzureServices
{
    /// <summary>
    /// Class that wraps up UserSetting for AzurePolicy
    /// </summary>
    public class AzurePolicyParameters
    {
        private readonly UserSettings _userSetting;

        public AzurePolicyParameters(int userId, IUserController userController)
        {
            _userSetting = userController.GetUserSettings(userId, "AzurePolicy");
        }

        /// <summary>
        /// Gets the instance of <see cref="AzurePolicyParameters"/>.
        /// </summary>
        public static AzurePolicyParameters Inst(int userId, IUserController userController) => new AzurePolicyParameters(userId, userController);

        public int AzureBillingPeriodStartDay => _userSetting.GetIntArrayElementOrZero("AzureBillingPolicy", ';', 0);

        public int DefaultBudget => _userSetting.GetIntArrayElementOrZero("AzureBillingPolicy", ';', 1);

        /// <summary>
        /// Reads position 5 straight from the split string array instead of through the integer
        /// helper, so the setting must hold at least six ';'-separated entries.
        /// </summary>
        public string DefaultAdminName => _userSetting.GetStringArray("AzureBillingPolicy", ';')[5];

        /// <summary>
        /// Read through the integer helper, so the double only ever holds a whole number widened
        /// from int.
        /// </summary>
        public double SystemwideLimitPolicy => _userSetting.GetIntArrayElementOrZero("AzureBillingPolicy", ';', 3);

        /// <summary>
        /// The integer at position 8 is cast to the enum with no range check, so an undefined
        /// number still gives an enum value.
        /// </summary>
        public CloudSolutionPartnerType PartnerType => (CloudSolutionPartnerType)_userSetting.GetIntArrayElementOrZero("AzureBillingPolicy",
            ';', 8);

        public SubscriptionType SubscriptionType => (SubscriptionType)_userSetting.GetIntArrayElementOrZero("AzureBillingPolicy",
            ';', 10);

        public int MsolServiceForAip => _userSetting.GetInt("MsolAipMsolService", 0);

        public int AzureCreditInterval => _userSetting.GetIntArrayElementOrZero("AzureBillingPolicy", ';', 11);
    }
}
