using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Runtime.Serialization;
using TalleRex.EnterpriseServer.Data.Interfaces;
using Newtonsoft.Json;
using EntityState = Microsoft.EntityFrameworkCore.EntityState;

namespace TalleRex.EnterpriseServer.Data
{
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

[DataContract]
[System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
public class UsersDecrypted
{
    [DataMember(Order = 1, IsRequired = true)]
    [Required]
    [Key]
    [Display(Name = "User ID")]
    public int UserId { get; set; }

    [DataMember(Order = 2, IsRequired = true)]
    [Required]
    [Key]
    [Display(Name = "Role ID")]
    public int RoleId { get; set; }

    [DataMember(Order = 3, IsRequired = true)]
    [Required]
    [Key]
    [Display(Name = "Status ID")]
    public int StatusId { get; set; }

    [DataMember(Order = 4, IsRequired = false)]
    [Display(Name = "Login status ID")]
    public int? LoginStatusId { get; set; }

    [DataMember(Order = 5, IsRequired = false)]
    [StringLength(32)]
    [MaxLength(32)]
    [Display(Name = "Subscriber number")]
    public string SubscriberNumber { get; set; }

    [DataMember(Order = 6, IsRequired = false)]
    [Display(Name = "Failed logins")]
    public int? FailedLogins { get; set; }

    [DataMember(Order = 7, IsRequired = false)]
    [Display(Name = "Owner ID")]
    public int? OwnerId { get; set; }

    [DataMember(Order = 8, IsRequired = false)]
    [Display(Name = "Created")]
    public DateTime? Created { get; set; }

    [DataMember(Order = 9, IsRequired = false)]
    [Display(Name = "Changed")]
    public DateTime? Changed { get; set; }

    [DataMember(Order = 10, IsRequired = false)]
    [MaxLength]
    [Display(Name = "Comments")]
    public string Comments { get; set; }

    [DataMember(Order = 11, IsRequired = true)]
    [Required]
    [Key]
    [Display(Name = "Is peer")]
    public bool IsPeer { get; set; }

    [DataMember(Order = 12, IsRequired = false)]
    [StringLength(50)]
    [DataType(DataType.Text)]
    [MaxLength(50)]
    [Display(Name = "Username")]
    public string Username { get; set; }

    [DataMember(Order = 13, IsRequired = false)]
    [DataType(DataType.Password)]
    [Display(Name = "Password")]
    public string Password { get; set; }

    [DataMember(Order = 14, IsRequired = false)]
    [Display(Name = "First name")]
    public string FirstName { get; set; }

    [DataMember(Order = 15, IsRequired = false)]
    [Display(Name = "Last name")]
    public string LastName { get; set; }

    [DataMember(Order = 16, IsRequired = false)]
    [EmailAddress]
    [Display(Name = "Email")]
    public string Email { get; set; }

    [DataMember(Order = 17, IsRequired = false)]
    [Display(Name = "Peer role ID")]
    public int? PeerRoleId { get; set; }

    [DataMember(Order = 18, IsRequired = false)]
    [DataType(DataType.Password)]
    [Display(Name = "Password changed")]
    public DateTime? PasswordChanged { get; set; }

    [DataMember(Order = 19, IsRequired = false)]
    [Display(Name = "Company name")]
    public string CompanyName { get; set; }

    [DataMember(Order = 20, IsRequired = false)]
    [Display(Name = "Full name")]
    public string FullName { get; set; }

    [DataMember(Order = 21, IsRequired = false)]
    [Display(Name = "Secondary email")]
    public string SecondaryEmail { get; set; }

    [DataMember(Order = 22, IsRequired = false)]
    [Display(Name = "Address")]
    public string Address { get; set; }

    [DataMember(Order = 23, IsRequired = false)]
    [Display(Name = "City")]
    public string City { get; set; }

    [DataMember(Order = 24, IsRequired = false)]
    [Display(Name = "State")]
    public string State { get; set; }

    [DataMember(Order = 25, IsRequired = false)]
    [Display(Name = "Country")]
    public string Country { get; set; }

    [DataMember(Order = 26, IsRequired = false)]
    [Display(Name = "Zip")]
    public string Zip { get; set; }

    [DataMember(Order = 27, IsRequired = false)]
    [Display(Name = "Primary phone")]
    public string PrimaryPhone { get; set; }

    [DataMember(Order = 28, IsRequired = false)]
    [Display(Name = "Secondary phone")]
    public string SecondaryPhone { get; set; }

    [DataMember(Order = 29, IsRequired = false)]
    [Display(Name = "Fax")]
    public string Fax { get; set; }

    [DataMember(Order = 30, IsRequired = false)]
    [Display(Name = "Html mail")]
    public bool? HtmlMail { get; set; }

    [DataMember(Order = 31, IsRequired = false)]
    [Display(Name = "Additional params")]
    public string AdditionalParams { get; set; }

    [DataMember(Order = 32, IsRequired = false)]
    [Display(Name = "Peer all locations")]
    public bool? PeerAllLocations { get; set; }

    [DataMember(Order = 33, IsRequired = false)]
    [StringLength(200)]
    [DataType(DataType.Password)]
    [MaxLength(200)]
    [Display(Name = "One time password state")]
    public string OneTimePasswordState { get; set; }

    [DataMember(Order = 34, IsRequired = false)]
    [Display(Name = "Two factor token")]
    public string TwoFactorToken { get; set; }

    [DataMember(Order = 35, IsRequired = false)]
    [Display(Name = "Failed login utc")]
    public DateTime? FailedLoginUtc { get; set; }

    [DataMember(Order = 36, IsRequired = false)]
    [Display(Name = "Login locked utc")]
    public DateTime? LoginLockedUtc { get; set; }

    [DataMember(Order = 37, IsRequired = false)]
    [StringLength(100)]
    [MaxLength(100)]
    [Display(Name = "Salt")]
    public string Salt { get; set; }

    [DataMember(Order = 38, IsRequired = false)]
    [Display(Name = "Last login date")]
    public DateTime? LastLoginDate { get; set; }

    [DataMember(Order = 39, IsRequired = false)]
    [StringLength(255)]
    [MaxLength(255)]
    [Display(Name = "Two factor provider")]
    public string TwoFactorProvider { get; set; }

    [DataMember(Order = 40, IsRequired = false)]
    [StringLength(255)]
    [MaxLength(255)]
    [Display(Name = "Screen connect user name")]
    public string ScreenConnectUserName { get; set; }

    [DataMember(Order = 41, IsRequired = false)]
    [StringLength(255)]
    [DataType(DataType.Password)]
    [MaxLength(255)]
    [Display(Name = "Screen connect password")]
    public string ScreenConnectPassword { get; set; }

    [DataMember(Order = 42, IsRequired = false)]
    [Display(Name = "Photo file ID")]
    public int? PhotoFileId { get; set; }

    [DataMember(Order = 43, IsRequired = false)]
    [Display(Name = "Thumbnail file ID")]
    public int? ThumbnailFileId { get; set; }

    [DataMember(Order = 44, IsRequired = false)]
    [StringLength(50)]
    [MaxLength(50)]
    [Display(Name = "Owner username")]
    public string OwnerUsername { get; set; }

    [DataMember(Order = 45, IsRequired = false)]
    [Display(Name = "Owner first name")]
    public string OwnerFirstName { get; set; }

    [DataMember(Order = 46, IsRequired = false)]
    [Display(Name = "Owner last name")]
    public string OwnerLastName { get; set; }

    [DataMember(Order = 47, IsRequired = false)]
    [Display(Name = "Owner role ID")]
    public int? OwnerRoleId { get; set; }

    [DataMember(Order = 48, IsRequired = false)]
    [Display(Name = "Owner full name")]
    public string OwnerFullName { get; set; }

    [DataMember(Order = 49, IsRequired = false)]
    [Display(Name = "Owner email")]
    public string OwnerEmail { get; set; }

    [DataMember(Order = 50, IsRequired = false)]
    [Display(Name = "Expr 1")]
    public int? Expr1 { get; set; }

    [DataMember(Order = 51, IsRequired = false)]
    [Display(Name = "Packages number")]
    public int? PackagesNumber { get; set; }

    [DataMember(Order = 52, IsRequired = false)]
    [Display(Name = "Ecommerce enabled")]
    public bool? EcommerceEnabled { get; set; }
}

}
