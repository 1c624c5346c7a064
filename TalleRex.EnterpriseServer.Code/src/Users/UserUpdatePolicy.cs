/*
 * Works out how a caller relates to the user being edited, then overwrites fields of the submitted
 * record with stored values before the update. GetRelation's result feeds Apply. Apply changes
 * submitted in place and only reads current.
 */
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Users;

// Server-side authority rules for editing a user account, decided by the
// relation between the caller and the target.
public static class UserUpdatePolicy
{
    public enum Relation
    {
        // Editing one's own account.
        Self,

        // A peer editing its own owner.
        OwnerOfPeer,

        // Every other target.
        Below
    }

    public static Relation GetRelation(int callerUserId, bool callerIsPeer, int callerOwnerId, int targetUserId)
    {
        // Checked before the owner case, so a peer whose owner id equals its own id is Self:
        // caller 5, owner 5, target 5 gives Self.
        if (callerUserId == targetUserId) return Relation.Self;
        // A non-peer never gets OwnerOfPeer even when callerOwnerId matches: caller 7, not a peer,
        // owner 3, target 3 gives Below.
        if (callerIsPeer && callerOwnerId == targetUserId) return Relation.OwnerOfPeer;
        return Relation.Below;
    }

    // Asserts on `submitted` what the server must keep from `current`, and
    // returns true only for a Below target when withPamGroups is set.
    // Self and OwnerOfPeer: Role/Status/LoginStatus/PeerRole/EcommerceEnabled
    // and the other protected fields may not change.
    public static bool Apply(UserInfo submitted, UserInfo current, Relation relation, bool withPamGroups)
    {
        // Copied back for every relation, Below included, so a submission cannot move a user to
        // another owner.
        submitted.OwnerId = current.OwnerId;

        if (relation != Relation.Below)
        {
            submitted.RoleId = current.RoleId;
            submitted.StatusId = current.StatusId;
            submitted.LoginStatusId = current.LoginStatusId;
            submitted.PeerRoleId = current.PeerRoleId;
            submitted.EcommerceEnabled = current.EcommerceEnabled;
            submitted.SubscriberNumber = current.SubscriberNumber;
            submitted.Comments = current.Comments;
            submitted.PAMIdentity = current.PAMIdentity;
            submitted.ConnectWiseCompanyId = current.ConnectWiseCompanyId;

            // Login restrictions only tighten: a submission may not switch
            // off a requirement the user already has, nor drop an existing
            // two-factor provider.
            if (current.RequireExternalLogin)
            {
                // A false current value leaves the submitted value alone. Current true with
                // submitted false becomes true, and current false with submitted true stays true.
                submitted.RequireExternalLogin = true;
            }

            if (current.RequireAuthorizationForSendingPasswords)
            {
                submitted.RequireAuthorizationForSendingPasswords = true;
            }

            // The stored provider comes back only when the submission has none, so one non-default
            // provider can still replace another.
            if (current.GetTwoFactorProviderTyped() != default
                && submitted.GetTwoFactorProviderTyped() == default)
            {
                submitted.TwoFactorProvider = current.TwoFactorProvider;
            }
        }

        return relation == Relation.Below && withPamGroups;
    }
}
