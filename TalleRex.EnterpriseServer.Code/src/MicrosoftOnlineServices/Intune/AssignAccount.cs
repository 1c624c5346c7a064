/*
 * Plain property bag with no logic or validation of its own.
 */
namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Intune
{
    class AssignAccount
    {
        public int? AccountId { get; set; }
        public int? ProfileId { get; set; }
        public int? DeviceSettingId { get; set; }
        /// <summary>
        /// Unlike the other identifiers this is not nullable, so it reads 0 when never set.
        /// </summary>
        public int OrgItemId { get; set; }
        public string Name { get; set; }
        public string AzureObjectId { get; set; }
    }
}
