/*
 * Time entry statuses 0 to 11, each with an EnumMember value equal to its name. Serializers that
 * read EnumMember therefore exchange the name text, not the number.
 */
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    public enum ConnectWiseTimeEntryStatus
    {
        /// <summary>
        /// Through such a serializer Open travels as "Open"; a serializer writing numbers sends 0,
        /// so both ends must agree.
        /// </summary>
        [EnumMember(Value = "Open")] Open = 0,
        [EnumMember(Value = "Rejected")] Rejected = 1,
        [EnumMember(Value = "PendingApproval")] PendingApproval = 2,
        [EnumMember(Value = "ErrorsCorrected")] ErrorsCorrected = 3,
        [EnumMember(Value = "PendingProjectApproval")] PendingProjectApproval = 4,
        [EnumMember(Value = "ApprovedByTierOne")] ApprovedByTierOne = 5,
        [EnumMember(Value = "RejectBySecondTier")] RejectBySecondTier = 6,
        [EnumMember(Value = "ApprovedByTierTwo")] ApprovedByTierTwo = 7,
        [EnumMember(Value = "ReadyToBill")] ReadyToBill = 8,
        [EnumMember(Value = "Billed")] Billed = 9,
        [EnumMember(Value = "WrittenOff")] WrittenOff = 10,
        [EnumMember(Value = "BilledAgreement")] BilledAgreement = 11
    }
}
