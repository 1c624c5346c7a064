/*
 * Maps a user's status to the package status used for their packages, folding several inactive
 * user states into one disabled state.
 */
using System;

using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Extensions {
    public static class UserStatusExtensions {
        public static PackageStatus ToPackageStatus(this UserStatus status) {
            switch (status) {
                case UserStatus.Active: return PackageStatus.Active;
                case UserStatus.Canceled: return PackageStatus.Canceled;
                // Disabled, OutOfSpace and Removed all collapse to Disabled, so the original user
                // status cannot be recovered from the result.
                case UserStatus.Disabled:
                case UserStatus.OutOfSpace:
                case UserStatus.Removed: return PackageStatus.Disabled;
                case UserStatus.New: return PackageStatus.New;
                // Any unlisted value, including an integer cast to UserStatus, throws instead of
                // falling back to a default.
                default: throw new ArgumentOutOfRangeException(nameof(status), status, null);
            }
        }
    }
}
