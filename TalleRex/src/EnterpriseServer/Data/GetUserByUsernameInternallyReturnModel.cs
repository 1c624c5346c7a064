namespace TalleRex.EnterpriseServer.Data
{
    using System.Runtime.Serialization;
    using System;
    
    
    [DataContract]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class GetUserByUsernameInternallyReturnModel
    {
        [DataMember(Order = 1, IsRequired = true)]
        public int UserID { get; set; }
        [DataMember(Order = 2, IsRequired = true)]
        public int RoleID { get; set; }
        [DataMember(Order = 3, IsRequired = true)]
        public int StatusID { get; set; }
        [DataMember(Order = 4, IsRequired = true)]
        public string SubscriberNumber { get; set; }
        [DataMember(Order = 5, IsRequired = false)]
        public Nullable<int> LoginStatusID { get; set; }
        [DataMember(Order = 6, IsRequired = false)]
        public Nullable<int> FailedLogins { get; set; }
        [DataMember(Order = 7, IsRequired = false)]
        public Nullable<int> OwnerID { get; set; }
        [DataMember(Order = 8, IsRequired = false)]
        public Nullable<System.DateTime> Created { get; set; }
        [DataMember(Order = 9, IsRequired = false)]
        public Nullable<System.DateTime> Changed { get; set; }
        [DataMember(Order = 10, IsRequired = true)]
        public string Comments { get; set; }
        [DataMember(Order = 11, IsRequired = true)]
        public bool IsPeer { get; set; }
        [DataMember(Order = 12, IsRequired = false)]
        public Nullable<int> PeerRoleId { get; set; }
        [DataMember(Order = 13, IsRequired = true)]
        public string Username { get; set; }
        [DataMember(Order = 14, IsRequired = true)]
        public string Password { get; set; }
        [DataMember(Order = 15, IsRequired = true)]
        public string Salt { get; set; }
        [DataMember(Order = 16, IsRequired = true)]
        public string FirstName { get; set; }
        [DataMember(Order = 17, IsRequired = true)]
        public string LastName { get; set; }
        [DataMember(Order = 18, IsRequired = true)]
        public string Email { get; set; }
        [DataMember(Order = 19, IsRequired = true)]
        public string SecondaryEmail { get; set; }
        [DataMember(Order = 20, IsRequired = true)]
        public string Address { get; set; }
        [DataMember(Order = 21, IsRequired = true)]
        public string City { get; set; }
        [DataMember(Order = 22, IsRequired = true)]
        public string State { get; set; }
        [DataMember(Order = 23, IsRequired = true)]
        public string Country { get; set; }
        [DataMember(Order = 24, IsRequired = true)]
        public string Zip { get; set; }
        [DataMember(Order = 25, IsRequired = true)]
        public string PrimaryPhone { get; set; }
        [DataMember(Order = 26, IsRequired = true)]
        public string SecondaryPhone { get; set; }
        [DataMember(Order = 27, IsRequired = true)]
        public string Fax { get; set; }
        [DataMember(Order = 28, IsRequired = false)]
        public Nullable<bool> HtmlMail { get; set; }
        [DataMember(Order = 29, IsRequired = true)]
        public string CompanyName { get; set; }
        [DataMember(Order = 30, IsRequired = false)]
        public Nullable<bool> EcommerceEnabled { get; set; }
        [DataMember(Order = 31, IsRequired = true)]
        public string AdditionalParams { get; set; }
        [DataMember(Order = 32, IsRequired = true)]
        public string OneTimePasswordState { get; set; }
        [DataMember(Order = 33, IsRequired = true)]
        public string TwoFactorToken { get; set; }
        [DataMember(Order = 34, IsRequired = true)]
        public string TwoFactorProvider { get; set; }
        [DataMember(Order = 35, IsRequired = false)]
        public Nullable<System.DateTime> PasswordChanged { get; set; }
        [DataMember(Order = 36, IsRequired = false)]
        public Nullable<int> PhotoFileId { get; set; }
        [DataMember(Order = 37, IsRequired = false)]
        public Nullable<int> ThumbnailFileId { get; set; }
    }
}
