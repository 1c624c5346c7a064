/*
 * Copies the directory-sourced fields of an OrganizationUser into a flat record and back again.
 * FromUser reads a user into the record and stamps it with the given read time. ApplyTo writes the
 * same fields back onto a user. Only the manager's account id is stored, so the caller must
 * resolve the manager and pass it in. A default password expiration date becomes null when read
 * and turns back into the default when written, so it survives the round trip.
 */
using System;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.UserSearch
{
    /// <summary>
    /// The directory-sourced subset of a user's properties, stored per user as a snapshot.
    /// </summary>
    public class UserDirectoryData
    {
        /// <summary>
        /// Taken from the user by FromUser, but ApplyTo does not write it back, and the same holds
        /// for ItemId.
        /// </summary>
        public int AccountId { get; set; }

        /// <summary>
        /// Comes from the caller's argument, not from the user.
        /// </summary>
        public int ItemId { get; set; }

        public string? FirstName { get; set; }

        public string? LastName { get; set; }

        public string? JobTitle { get; set; }

        public string? Department { get; set; }

        public string? Office { get; set; }

        public string? Company { get; set; }

        /// <summary>AccountId of the manager, or null when there is none.</summary>
        public int? ManagerAccountId { get; set; }

        public bool Disabled { get; set; }

        public bool Locked { get; set; }

        public bool PasswordNeverExpires { get; set; }

        /// <summary>
        /// Null stands for a user whose expiration date was default(DateTime).
        /// </summary>
        public DateTime? PasswordExpirationDateTime { get; set; }

        public DateTimeOffset? LastSignInDateTime { get; set; }

        public string? City { get; set; }

        public string? State { get; set; }

        public string? Country { get; set; }

        /// <summary>The time the snapshot was taken.</summary>
        public DateTime ReadAt { get; set; }

        /// <summary>Snapshots the directory-sourced fields of a user.</summary>
        public static UserDirectoryData FromUser(int itemId, OrganizationUser user, DateTime readAt)
        {
            // A manager with an AccountId of zero or less counts as none, so a manager with
            // AccountId 0 is stored as null.
            return new UserDirectoryData
            {
                AccountId = user.AccountId,
                ItemId = itemId,
                FirstName = user.FirstName,
                LastName = user.LastName,
                JobTitle = user.JobTitle,
                Department = user.Department,
                Office = user.Office,
                Company = user.Company,
                ManagerAccountId = user.Manager != null && user.Manager.AccountId > 0 ? user.Manager.AccountId : null,
                Disabled = user.Disabled,
                Locked = user.Locked,
                PasswordNeverExpires = user.PasswordNeverExpires,
                PasswordExpirationDateTime = user.PasswordExpirationDateTime == default ? null : user.PasswordExpirationDateTime,
                LastSignInDateTime = user.LastSignInDateTime,
                City = user.City,
                State = user.State,
                Country = user.Country,
                ReadAt = readAt
            };
        }

        /// <summary>
        /// Copies the snapshot onto a user's directory-sourced properties — the inverse of <see cref="FromUser"/>.
        /// </summary>
        public void ApplyTo(OrganizationUser user, OrganizationUser? manager)
        {
            user.FirstName = FirstName;
            user.LastName = LastName;
            user.JobTitle = JobTitle;
            user.Department = Department;
            user.Office = Office;
            user.Company = Company;
            user.Disabled = Disabled;
            user.Locked = Locked;
            user.PasswordNeverExpires = PasswordNeverExpires;
            // Null maps back to default(DateTime), the inverse of the conversion in FromUser.
            user.PasswordExpirationDateTime = PasswordExpirationDateTime ?? default;
            user.LastSignInDateTime = LastSignInDateTime;
            user.City = City;
            user.State = State;
            user.Country = Country;
            // Set from the argument, not from ManagerAccountId, so passing null clears the user's
            // manager.
            user.Manager = manager;
        }
    }
}
