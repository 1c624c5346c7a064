/*
 * Mailbox plan types, employee statuses, out-of-office states and booking request modes.
 */
using System.Text.Json.Serialization;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.Providers.Base.HostedSolution
{
    /// <summary>
    /// Mailbox plan type
    /// </summary>
    public enum ExchangeMailboxPlanType
    {
        /// <summary>
        /// User is 0, so a default plan type is User.
        /// </summary>
        User,        
        Reseller,        
        Administrator
    }

    public enum EmployeeStatus
    {
        None = 0,
        Active = 1,
        LeaveOfAbsence = 2,
        Terminated = 3,
        NoMatch = 4
    }


    #region Mailbox OOF

    public enum ExchangeOOFState
    {
        Disabled,
        Enabled,
        Scheduled
    }

    #endregion

    #region Mailbox Booking Options

    public enum ExchangeMailboxBookingRequests
    {
        /// <summary>
        /// Starts at 1, so a zero default is not a named booking mode.
        /// </summary>
        UseCustomizedSetting = 1,
        Automatically = 2,
        DelegatesUsers = 3
    }


    #endregion
}
