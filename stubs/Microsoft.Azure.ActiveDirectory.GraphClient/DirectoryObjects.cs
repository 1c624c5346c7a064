// Stand-in for the directory entity types of the Azure AD Graph client library
// (Microsoft.Azure.ActiveDirectory.GraphClient): the properties the callers read and set. Saving
// or deleting an object reaches no directory and throws NotSupportedException.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Azure.ActiveDirectory.GraphClient
{
    public interface IDirectoryObject
    {
        string ObjectId { get; set; }
        string ObjectType { get; set; }
        Task UpdateAsync(bool deferSaveChanges = false);
        Task DeleteAsync(bool deferSaveChanges = false);
    }

    public class DirectoryObject : IDirectoryObject
    {
        public string ObjectId { get; set; }
        public string ObjectType { get; set; }

        public Task UpdateAsync(bool deferSaveChanges = false)
        {
            throw ActiveDirectoryClient.NoService();
        }

        public Task DeleteAsync(bool deferSaveChanges = false)
        {
            throw ActiveDirectoryClient.NoService();
        }
    }

    public interface IUser : IDirectoryObject
    {
        bool? AccountEnabled { get; set; }
        IList<AssignedLicense> AssignedLicenses { get; }
        string City { get; set; }
        string CompanyName { get; set; }
        string Country { get; set; }
        string Department { get; set; }
        string DisplayName { get; set; }
        string FacsimileTelephoneNumber { get; set; }
        string GivenName { get; set; }
        string ImmutableId { get; set; }
        string JobTitle { get; set; }
        string Mail { get; set; }
        string MailNickname { get; set; }
        string Mobile { get; set; }
        IDirectoryObject Manager { get; set; }
        string PasswordPolicies { get; set; }
        PasswordProfile PasswordProfile { get; set; }
        string PhysicalDeliveryOfficeName { get; set; }
        string PostalCode { get; set; }
        string State { get; set; }
        string StreetAddress { get; set; }
        string Surname { get; set; }
        string TelephoneNumber { get; set; }
        string UsageLocation { get; set; }
        string UserPrincipalName { get; set; }
        Task<IUser> AssignLicenseAsync(IList<AssignedLicense> addLicenses, IList<Guid> removeLicenses);
    }

    public class User : DirectoryObject, IUser
    {
        public bool? AccountEnabled { get; set; }
        public IList<AssignedLicense> AssignedLicenses { get; } = new List<AssignedLicense>();
        public string City { get; set; }
        public string CompanyName { get; set; }
        public string Country { get; set; }
        public string Department { get; set; }
        public string DisplayName { get; set; }
        public string FacsimileTelephoneNumber { get; set; }
        public string GivenName { get; set; }
        public string ImmutableId { get; set; }
        public string JobTitle { get; set; }
        public string Mail { get; set; }
        public string MailNickname { get; set; }
        public string Mobile { get; set; }
        public IDirectoryObject Manager { get; set; }
        public string PasswordPolicies { get; set; }
        public PasswordProfile PasswordProfile { get; set; }
        public string PhysicalDeliveryOfficeName { get; set; }
        public string PostalCode { get; set; }
        public string State { get; set; }
        public string StreetAddress { get; set; }
        public string Surname { get; set; }
        public string TelephoneNumber { get; set; }
        public string UsageLocation { get; set; }
        public string UserPrincipalName { get; set; }

        public Task<IUser> AssignLicenseAsync(IList<AssignedLicense> addLicenses, IList<Guid> removeLicenses)
        {
            throw ActiveDirectoryClient.NoService();
        }
    }

    public class PasswordProfile
    {
        public string Password { get; set; }
        public bool? ForceChangePasswordNextLogin { get; set; }
    }

    public class AssignedLicense
    {
        public Guid? SkuId { get; set; }
        public IList<Guid> DisabledPlans { get; set; } = new List<Guid>();
    }

    public interface IGroup : IDirectoryObject
    {
        string Description { get; set; }
        string DisplayName { get; set; }
        string Mail { get; set; }
        bool? MailEnabled { get; set; }
        string MailNickname { get; set; }
        bool? SecurityEnabled { get; set; }
    }

    public interface IGroupFetcher
    {
        IReadOnlyQueryableSet<IDirectoryObject> Members { get; }
    }

    public class Group : DirectoryObject, IGroup, IGroupFetcher
    {
        public string Description { get; set; }
        public string DisplayName { get; set; }
        public string Mail { get; set; }
        public bool? MailEnabled { get; set; }
        public string MailNickname { get; set; }
        public bool? SecurityEnabled { get; set; }
        public IList<DirectoryObject> Members { get; } = new List<DirectoryObject>();

        IReadOnlyQueryableSet<IDirectoryObject> IGroupFetcher.Members
        {
            get { return new StandInCollection<IDirectoryObject>(); }
        }
    }

    public interface IServicePrincipal : IDirectoryObject
    {
        string AppId { get; set; }
        string DisplayName { get; set; }
    }

    public class ServicePrincipal : DirectoryObject, IServicePrincipal
    {
        public string AppId { get; set; }
        public string DisplayName { get; set; }
    }

    public interface ITenantDetail : IDirectoryObject
    {
        string DisplayName { get; set; }
    }

    public interface IContract : IDirectoryObject
    {
        Guid? CustomerContextId { get; set; }
        string DisplayName { get; set; }
        string DefaultDomainName { get; set; }
    }

    public interface ISubscribedSku
    {
        string ObjectId { get; set; }
        Guid? SkuId { get; set; }
        string SkuPartNumber { get; set; }
        int? ConsumedUnits { get; set; }
        IList<ServicePlanInfo> ServicePlans { get; }
    }

    public class ServicePlanInfo
    {
        public Guid? ServicePlanId { get; set; }
        public string ServicePlanName { get; set; }
    }

    public interface IDevice : IDirectoryObject
    {
        string DisplayName { get; set; }
        bool? IsCompliant { get; set; }
    }
}

namespace Microsoft.Azure.ActiveDirectory.GraphClient.Internal
{
    public class User : Microsoft.Azure.ActiveDirectory.GraphClient.User
    {
    }

    public class Group : Microsoft.Azure.ActiveDirectory.GraphClient.Group
    {
    }
}
