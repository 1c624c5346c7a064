/*
 * Bit flags for the findings of an Azure backup report check, so one value can hold several
 * findings. The rating names at the end reuse the same bits.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    [Flags]
    public enum AzureBackupReportResultCategory
    {
        /// <summary>
        /// None is 0, so HasFlag(None) is true for every value; test it with == instead.
        /// </summary>
        None = 0,
        /// <summary>
        /// Each finding is its own power of two, up to 8192, so findings combine with |;
        /// LastStatusError | DiskLastStatusWarning is 4 + 128 = 132.
        /// </summary>
        Success = 0b_1,
        LastSeenDaysCountError = 0b__10,
        LastStatusError = 0b__100,
        LastStatusWarning = 0b__1000,
        RestorePointCountNotEnough = 0b__10000,
        DiskLastSeenDaysCountError = 0b__100000,
        DiskLastStatusError = 0b__1000000,
        DiskLastStatusWarning = 0b_10000000,
        DiskRestorePointCountNotEnough = 0b_100000000,
        SqlRetentionDaysCountError = 0b_1000000000,
        SqlEarliestRestoreDateIsTooLate = 0b_10000000000,
        StorageRestorableDaysCount = 0b_100000000000,
        SqlSecondaryReplica = 0b_1000000000000,
        StorageNoRecentRestorableRange = 0b_10000000000000,
        // AzureDataProvider's rating names for the same findings (same bits).
        Unknown = None, Compliant = Success, NotSeenInXDays = LastSeenDaysCountError, Misconfiguration = LastStatusError,
        Warning = LastStatusWarning, MinRestorePointsP = RestorePointCountNotEnough, DpmNotSeenInXDays = DiskLastSeenDaysCountError,
        DpmMisconfiguration = DiskLastStatusError, MinOnPremiseRestorePointsP = DiskRestorePointCountNotEnough,
        SqlRetentionDays = SqlRetentionDaysCountError, MinSqlRetentionDays7 = SqlEarliestRestoreDateIsTooLate,
        SqlIsReplica = SqlSecondaryReplica, NoRecentRestorablePoint = StorageNoRecentRestorableRange
    }
}
