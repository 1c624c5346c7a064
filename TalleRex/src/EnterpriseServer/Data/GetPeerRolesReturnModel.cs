using System;
using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace TalleRex.EnterpriseServer.Data
{
    // GetPeerRoles
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0"), DataContract]
    public class GetPeerRolesReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int ID { get; set; }
        [DataMember(Order = 2, IsRequired = true)]
        public int OwnerUserId { get; set; }
        [DataMember(Order = 3, IsRequired = true)]
        public string Name { get; set; }
        [DataMember(Order = 4, IsRequired = false)]
        public Boolean? Inheritable { get; set; }
        [DataMember(Order = 5, IsRequired = false)]
        public Int32? UserID { get; set; }
        [DataMember(Order = 6, IsRequired = false)]
        public Int32? OwnerID { get; set; }
        [DataMember(Order = 7, IsRequired = false)]
        public Int32? RoleID { get; set; }
        [DataMember(Order = 8, IsRequired = false)]
        public Int32? StatusID { get; set; }
        [DataMember(Order = 9, IsRequired = false)]
        public Boolean? IsPeer { get; set; }
        [DataMember(Order = 10, IsRequired = true)]
        public string Username { get; set; }
        [DataMember(Order = 11, IsRequired = true)]
        public string Password { get; set; }
        [DataMember(Order = 12, IsRequired = true)]
        public string FirstName { get; set; }
        [DataMember(Order = 13, IsRequired = true)]
        public string LastName { get; set; }
        [DataMember(Order = 14, IsRequired = true)]
        public string Email { get; set; }
        [DataMember(Order = 15, IsRequired = false)]
        public DateTime? Created { get; set; }
        [DataMember(Order = 16, IsRequired = false)]
        public DateTime? Changed { get; set; }
        [DataMember(Order = 17, IsRequired = true)]
        public string Comments { get; set; }
        [DataMember(Order = 18, IsRequired = true)]
        public string SecondaryEmail { get; set; }
        [DataMember(Order = 19, IsRequired = true)]
        public string Address { get; set; }
        [DataMember(Order = 20, IsRequired = true)]
        public string City { get; set; }
        [DataMember(Order = 21, IsRequired = true)]
        public string State { get; set; }
        [DataMember(Order = 22, IsRequired = true)]
        public string Country { get; set; }
        [DataMember(Order = 23, IsRequired = true)]
        public string Zip { get; set; }
        [DataMember(Order = 24, IsRequired = true)]
        public string PrimaryPhone { get; set; }
        [DataMember(Order = 25, IsRequired = true)]
        public string SecondaryPhone { get; set; }
        [DataMember(Order = 26, IsRequired = true)]
        public string Fax { get; set; }
        [DataMember(Order = 27, IsRequired = false)]
        public Boolean? HtmlMail { get; set; }
        [DataMember(Order = 28, IsRequired = true)]
        public string CompanyName { get; set; }
        [DataMember(Order = 29, IsRequired = false)]
        public Boolean? EcommerceEnabled { get; set; }
        [DataMember(Order = 30, IsRequired = true)]
        public string AdditionalParams { get; set; }
        [DataMember(Order = 31, IsRequired = false)]
        public Int32? LoginStatusID { get; set; }
        [DataMember(Order = 32, IsRequired = false)]
        public Int32? FailedLogins { get; set; }
        [DataMember(Order = 33, IsRequired = true)]
        public string SubscriberNumber { get; set; }
        [DataMember(Order = 34, IsRequired = false)]
        public Boolean? PeerAllLocations { get; set; }
        [DataMember(Order = 35, IsRequired = true)]
        public string OneTimePasswordState { get; set; }
        [DataMember(Order = 36, IsRequired = false)]
        public Int32? PeerRoleId { get; set; }
        [DataMember(Order = 37, IsRequired = true)]
        public string TwoFactorToken { get; set; }
        [DataMember(Order = 38, IsRequired = true)]
        public string TwoFactorProvider { get; set; }
        [DataMember(Order = 39, IsRequired = false)]
        public DateTime? FailedLoginUtc { get; set; }
        [DataMember(Order = 40, IsRequired = false)]
        public DateTime? LoginLockedUtc { get; set; }
        [DataMember(Order = 41, IsRequired = false)]
        public DateTime? PasswordChanged { get; set; }
        [DataMember(Order = 42, IsRequired = false)]
        public DateTime? LastLoginDate { get; set; }
        [DataMember(Order = 43, IsRequired = true)]
        public string Salt { get; set; }
        [DataMember(Order = 44, IsRequired = true)]
        public string ScreenConnectUserName { get; set; }
        [DataMember(Order = 45, IsRequired = true)]
        public string ScreenConnectPassword { get; set; }
        [DataMember(Order = 46, IsRequired = false)]
        public Int32? PhotoFileId { get; set; }
        [DataMember(Order = 47, IsRequired = false)]
        public Int32? ThumbnailFileId { get; set; }
    }
}
