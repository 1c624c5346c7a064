using System;

namespace TalleRex.EnterpriseServer.Base.Users
{
    /// <summary>
    /// One panel account (administrator, reseller, customer or peer) as the Users table holds it.
    /// Role, Status and LoginStatus are the typed views of RoleId,
    /// StatusId and LoginStatusId, and the copy constructor carries every field over, as
    /// UserInfoForApproving and the user controller's "new UserInfo(internalUser)" expect.
    /// </summary>
    [Serializable]
    public class UserInfo
    {
        public UserInfo()
        {
        }

        public UserInfo(UserInfo userInfo)
        {
            if (userInfo == null)
                return;

            UserId = userInfo.UserId;
            RoleId = userInfo.RoleId;
            StatusId = userInfo.StatusId;
            LoginStatusId = userInfo.LoginStatusId;
            FailedLogins = userInfo.FailedLogins;
            OwnerId = userInfo.OwnerId;
            Created = userInfo.Created;
            Changed = userInfo.Changed;
            StatusChanged = userInfo.StatusChanged;
            PasswordChanged = userInfo.PasswordChanged;
            LastLoginDate = userInfo.LastLoginDate;
            IsPeer = userInfo.IsPeer;
            PeerRoleId = userInfo.PeerRoleId;
            PeerAllLocations = userInfo.PeerAllLocations;
            Comments = userInfo.Comments;
            Username = userInfo.Username;
            FirstName = userInfo.FirstName;
            LastName = userInfo.LastName;
            Email = userInfo.Email;
            SecondaryEmail = userInfo.SecondaryEmail;
            Address = userInfo.Address;
            City = userInfo.City;
            State = userInfo.State;
            Country = userInfo.Country;
            Zip = userInfo.Zip;
            PrimaryPhone = userInfo.PrimaryPhone;
            SecondaryPhone = userInfo.SecondaryPhone;
            Fax = userInfo.Fax;
            HtmlMail = userInfo.HtmlMail;
            CompanyName = userInfo.CompanyName;
            EcommerceEnabled = userInfo.EcommerceEnabled;
            SubscriberNumber = userInfo.SubscriberNumber;
            AdditionalParams = userInfo.AdditionalParams;
            TwoFactorProvider = userInfo.TwoFactorProvider;
            ScreenConnectUserName = userInfo.ScreenConnectUserName;
            ScreenConnectPassword = userInfo.ScreenConnectPassword;
            PhotoFileId = userInfo.PhotoFileId;
            ThumbnailFileId = userInfo.ThumbnailFileId;
            NeedApproving = userInfo.NeedApproving;
            RequireExternalLogin = userInfo.RequireExternalLogin;
            HasEnforcedPolicy = userInfo.HasEnforcedPolicy;
            ConnectWiseCompanyId = userInfo.ConnectWiseCompanyId;
            PasswordHash = userInfo.PasswordHash;
        }

        public int UserId { get; set; }

        // The portal's names of UserId and Username.
        [Newtonsoft.Json.JsonIgnore, global::System.Xml.Serialization.XmlIgnore]
        public int Id { get => UserId; set => UserId = value; }

        [Newtonsoft.Json.JsonIgnore, global::System.Xml.Serialization.XmlIgnore]
        public string UserName { get => Username; set => Username = value; }
        public int RoleId { get; set; }
        public int StatusId { get; set; }
        public int LoginStatusId { get; set; }
        public int FailedLogins { get; set; }
        public int OwnerId { get; set; }
        public DateTime Created { get; set; }
        public DateTime Changed { get; set; }
        public DateTime? StatusChanged { get; set; }
        public DateTime? PasswordChanged { get; set; }
        public DateTime? LastLoginDate { get; set; }
        public bool IsPeer { get; set; }
        public int PeerRoleId { get; set; }
        public bool PeerAllLocations { get; set; }
        public string Comments { get; set; }
        public string Username { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string SecondaryEmail { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string Zip { get; set; }
        public string PrimaryPhone { get; set; }
        public string SecondaryPhone { get; set; }
        public string Fax { get; set; }
        public bool HtmlMail { get; set; }
        public string CompanyName { get; set; }
        public bool EcommerceEnabled { get; set; }
        public string SubscriberNumber { get; set; }
        public string AdditionalParams { get; set; }

        /// <summary>
        /// The provider's name as stored; GetTwoFactorProviderTyped reads it as the enum.
        /// </summary>
        public string TwoFactorProvider { get; set; }

        public string ScreenConnectUserName { get; set; }
        public string ScreenConnectPassword { get; set; }
        public int? PhotoFileId { get; set; }
        public int? ThumbnailFileId { get; set; }
        public bool NeedApproving { get; set; }
        public bool RequireExternalLogin { get; set; }
        public bool HasEnforcedPolicy { get; set; }
        public string ConnectWiseCompanyId { get; set; }
        public string PasswordHash { get; set; }

        public UserRole Role
        {
            get { return (UserRole)RoleId; }
            set { RoleId = (int)value; }
        }

        public UserStatus Status
        {
            get { return (UserStatus)StatusId; }
            set { StatusId = (int)value; }
        }

        public UserLoginStatus LoginStatus
        {
            get { return (UserLoginStatus)LoginStatusId; }
            set { LoginStatusId = (int)value; }
        }

        /// <summary>
        /// An empty or unknown stored value reads as None, so no second factor is asked for.
        /// </summary>
        public TwoFactorProvider GetTwoFactorProviderTyped()
        {
            if (string.IsNullOrEmpty(TwoFactorProvider))
                return Users.TwoFactorProvider.None;

            Users.TwoFactorProvider provider;
            if (Enum.TryParse(TwoFactorProvider, true, out provider) && Enum.IsDefined(typeof(Users.TwoFactorProvider), provider))
                return provider;

            return Users.TwoFactorProvider.None;
        }

        // Users.PAMIdentity and Users.RequireAuthorizationForSendingPasswords (TalleRex.EnterpriseServer.Code's UserUpdatePolicy compares them).
        public string PAMIdentity { get; set; }
        public bool RequireAuthorizationForSendingPasswords { get; set; }

        // The display name the portal's access lists show (TalleRex.Portal.Modules AccessItemsEditor): first and last name.
        public string GetFullName()
        {
            return (FirstName + " " + LastName).Trim();
        }
        public bool UseDocNotesInAI { get; set; }

        // "First Last (email)", how TalleRex.EnterpriseServer.Code's access requests name their reviewer.
        public string GetFullNameWithEmail() => $"{GetFullName()} ({Email})";

        // A new account's picture as sent by the portal's sign-up form (base64 with its MIME type, and a thumbnail),
        // which the server stores as the account's PhotoFileId/ThumbnailFileId.
        public string PhotoImageBase64 { get; set; }
        public string ThumbnailPhotoBase64 { get; set; }
        public string PhotoImageMimeType { get; set; }
        public string ThumbnailPhotoMimeType { get; set; }
    }
}
