/*
 * Mail template models. Each letter class is a bag of properties, and their base, StatementModel,
 * reflects over a model's public properties to build a tree of StatementAttribute descriptors.
 * Each descriptor holds a name, a display name, a type label, a value, child items and logic
 * attributes. Attributes on the properties steer the walk: IgnoreStatement drops a property,
 * Statement presets descriptor fields, and StatementLogic entries are copied onto the descriptor.
 * Nested types are walked by type alone, so only top-level descriptors receive values from the
 * model passed in. Results are cached per StatementModel instance by type full name, so the first
 * call for a type fixes what later calls return.
 */
using System;
using System.Linq;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.FTP;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.Mail;
using TalleRex.Providers.StorageSpaces.S2D;
using TalleRex.Providers.Web;
using TalleRex.Templates.Attributes;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.MailTemplate.Models
{
    #region Own Models

    /// <summary>
    /// The constructor starts UsersLogInfo as an empty list, so callers can add records without a
    /// null check.
    /// </summary>
    public class UsersLogInfoLetter : StatementModel
    {
        public class UserLogInfo
        {
            public string UserPrincipalName { get; set; }
            public string Text { get; set; }
        }

        public UsersLogInfoLetter()
        {
            UsersLogInfo = new List<UserLogInfo>();
        }

        public string Result { get; set; }

        public UserInfo Customer { get; set; }

        /// <summary>
        /// The statement walker describes this list by the properties of its element type,
        /// UserLogInfo, which are UserPrincipalName and Text.
        /// </summary>
        [ForeachStatement(Variable = "Record")]
        public List<UserLogInfo> UsersLogInfo { get; set; }
    }

    public class OrganizationLoginMessage : StatementModel
    {
        public string IP { get; set; }
        public string Whois { get; set; }
        public string Login { get; set; }

        /// <summary>
        /// IgnoreStatement keeps User out of the descriptors built by GetStatements. The property
        /// can still be set by code that fills the letter.
        /// </summary>
        [IgnoreStatement]
        public OrganizationUser User { get; set; }
    }

    public class UserPasswordResetPincodeLetter : StatementModel
    {
        /// <summary>
        /// The Statement attribute fixes the descriptor's PropertyName. DisplayName is still
        /// derived from the C# name, giving "Password Reset Pincode".
        /// </summary>
        [Statement(PropertyName = "passwordResetPincode")]
        public string PasswordResetPincode { get; set; }
    }

    public class CloudAgreementAcceptanceReportLetter : StatementModel
    {
        public int OrganizationsNumber { get; set; }
        /// <summary>
        /// Being an array, Organizations is described by the properties of OrganizationAndCustomer.
        /// OrganizationsNumber is set separately and is not derived from the array.
        /// </summary>
        public OrganizationAndCustomer[] Organizations { get; set; }
    }

    public class CloudAgreementLetter : StatementModel
    {
        public UserInfo User { get; set; }
        public string Customer { get; set; }
        public string AcceptanceFormUrl { get; set; }
        public Organization Organization { get; set; }
    }

    public class MsolPartnerPasswordExpireLetter : StatementModel
    {
        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public string MsolPartnerUsername { get; set; }

        [Statement(PropertyName = "passwordExpirationTime")]
        public string PasswordExpirationTime { get; set; }
    }

    public class InfoMessagesLetter : StatementModel
    {
        public InfoMessagesLetter()
        {
            InfoMessages = new List<string>();
        }

        public UserInfoInternal User { get; set; }

        /// <summary>
        /// The items of a List&lt;string&gt; are described by System.String's own public
        /// properties, not by the messages it holds.
        /// </summary>
        [ForeachStatement(Variable = "InfoMessage")]
        public List<string> InfoMessages { get; set; }
    }

    public class ManyUsernamesLoginMessage : StatementModel
    {
        public string IP { get; set; }
        public string Whois { get; set; }

        public string LoginNames { get; set; }

        [IgnoreStatement]
        public UserInfo User { get; set; }
    }

    public class WebDevLoginMessage : StatementModel
    {
        public string IP { get; set; }
        public string Whois { get; set; }
        public string Login { get; set; }

        [IgnoreStatement]
        public UserInfo User { get; set; }
    }

    #endregion

    #region Shared
    public class UserPasswordLetter : StatementModel
    {
        [Statement(PropertyName = "passwordResetLink")]
        public string PasswordResetLink { get; set; }

        [Statement(PropertyName = "showPasswordResetLink")]
        public bool ShowPasswordResetLink { get; set; }

        [Statement(PropertyName = "o365Licenses")]
        public string[] O365Licenses { get; set; }

        [Statement(PropertyName = "o365LicensesExists")]
        public bool O365LicensesExists { get; set; }
    }

    #endregion

    #region Peer
    public class PasswordReminderLetter : StatementModel
    {
        /// <summary>
        /// Email is skipped by the walker, so it never appears among the template's statements.
        /// </summary>
        [IgnoreStatement]
        public bool Email { get; set; }

        public int RestoreCode { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfoInternal User { get; set; }

        public UserInfo Reseller { get; set; }
    }
    #endregion

    #region Summary

    public class PackageSummaryLetter : StatementModel
    {
        /// <summary>
        /// InitializeItems runs first, so Items is filled whenever the walker constructs a fresh
        /// letter to read its keys. The other collections start empty, so a new letter holds empty
        /// lists rather than null.
        /// </summary>
        public PackageSummaryLetter()
        {
            InitializeItems();

            // General
            NameServers = new string[] { };

            // Web
            WebSites = new List<WebSite>();
            Domains = new List<DomainInfo>();

            // FTP
            FtpAccounts = new List<FtpAccount>();

            // Mail
            MailAccounts = new List<MailAccount>();
            MailRecords = new List<GlobalDnsRecord>();

            // HostedSolution
            ExchangeOrganizations = new List<Organization>();

            // Smtp
            SmtpServers = new string[] { };
        }

        /// <summary>
        /// Replaces Items with a new table holding three empty-string entries per key, 11 × 3 = 33
        /// entries. For example, "MySQL8" gives "MySQL8Address", "MySQL8ExternalAddress" and
        /// "MySQL8InternalAddress".
        /// </summary>
        private void InitializeItems()
        {
            Items = new System.Collections.Hashtable();
            foreach (var key in ItemKeys)
            {
                Items[key + "Address"] = string.Empty;
                Items[key + "ExternalAddress"] = string.Empty;
                Items[key + "InternalAddress"] = string.Empty;
            }
        }

        /// <summary>
        /// A new array is built on each read. As a public string[] property, it is also described
        /// by GetStatements as a "collection" statement.
        /// </summary>
        public string[] ItemKeys
        {
            get
            {
                return new[]{
                    "MsSQL2000",
                    "MsSQL2005",
                    "MsSQL2008",
                    "MsSQL2012",
                    "MsSQL2014",
                    "MsSQL2016",
                    "MsSQL2017",
                    "MsSQL2019",
                    "MySQL4",
                    "MySQL5",
                    "MySQL8"};
            }
        }

        /// <summary>
        /// The Hashtable branch of GetStatements reads keys from a freshly constructed letter, not
        /// from this instance. Keys added here later do not appear among the statements.
        /// </summary>
        public System.Collections.Hashtable Items { get; set; }

        public bool Signup { get; set; }

        [IgnoreStatement]
        public bool Email { get; set; }

        [IgnoreStatement]
        public int UserId { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfoInternal User { get; set; }

        [Statement(PropertyName = "reseller")]
        public UserInfo Reseller { get; set; }

        [Statement(PropertyName = "space")]
        public PackageContext Space { get; set; }

        [Statement(PropertyName = "plan")]
        public HostingPlanInfo Plan { get; set; }

        // General
        public string[] NameServers { get; set; }
        public string InstantAlias { get; set; }

        // Web
        public List<WebSite> WebSites { get; set; }
        public List<DomainInfo> Domains { get; set; }

        // FTP
        public string FtpIP { get; set; }
        public List<FtpAccount> FtpAccounts { get; set; }

        // Mail
        public List<MailAccount> MailAccounts { get; set; }
        public string MailIP { get; set; }
        public List<GlobalDnsRecord> MailRecords { get; set; }

        // HostedSolution
        public List<Organization> ExchangeOrganizations { get; set; }
        public string TempDomain { get; set; }
        public string AutodiscoverIP { get; set; }
        public string AutodiscoverDomain { get; set; }
        public string OwaUrl { get; set; }
        public string ActiveSyncServer { get; set; }

        // Smtp
        public string[] SmtpServers { get; set; }

        //Folder
        public string PackageRootFolder { get; set; }
    }

    #endregion

    #region Ecommerce

    public class EcommerceSubscriptionsSuspendLetter : StatementModel
    {
        [IgnoreStatement]
        public int UserId { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public decimal CreditLimit { get; set; }
        public decimal Balance { get; set; }

        /// <summary>
        /// Computed on each read. For example, CreditLimit 500 and Balance 650 give -150. As a
        /// decimal it gets the statement type "object".
        /// </summary>
        public decimal Overlimit
        {
            get { return CreditLimit - Balance; }
        }
    }

    public class EcommerceSubscriptionChangeLetter : StatementModel
    {
        [IgnoreStatement]
        public int UserId { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public string Product { get; set; }
        public string Term { get; set; }
        public string OldTerm { get; set; }
    }

    public class EcommerceSubscriptionLetter : StatementModel
    {
        [IgnoreStatement]
        public int UserId { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public string Product { get; set; }
        public string Term { get; set; }

        public bool IsAddon { get; set; }
        public string Addon { get; set; }
    }

    public class EcommercePaymentLetter : StatementModel
    {
        [IgnoreStatement]
        public int UserId { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfoInternal User { get; set; }

        public decimal Amount { get; set; }
        public string Comment { get; set; }

        public string PackageName { get; set; }
        public string PackageType { get; set; }
        public string Product { get; set; }
        public string Suspended { get; set; }
    }

    public class EcommerceInvoicesLetter : StatementModel
    {
        [IgnoreStatement]
        public int UserId { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfoInternal User { get; set; }

        public string Number { get; set; }
        public string Company { get; set; }
        public string PrimaryContact { get; set; }
        public decimal Amount { get; set; }
        public int Terms { get; set; }
        public string Date { get; set; }
        public string DueDate { get; set; }
    }

    public class EcommerceCreditLimitExceedLetter : StatementModel
    {
        [IgnoreStatement]
        public int UserId { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public decimal CreditLimit { get; set; }
        public decimal Balance { get; set; }

        /// <summary>
        /// Same formula as the suspend letter: CreditLimit 100 with Balance 40 gives 60.
        /// </summary>
        public decimal Overlimit
        {
            get { return CreditLimit - Balance; }
        }
    }

    #endregion

    #region Protections
    public class BelnetiaReport : StatementModel
    {
        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        public string AdditionalText { get; set; }
        public string TotalEndpoints { get; set; }
        public string NumberOfSites { get; set; }
        public string TotalInfected { get; set; }
        public string TotalNoContact { get; set; }
    }

    #endregion

    #region User Settings
    public class PeerPasswordExpirationLetter : StatementModel
    {
        [IgnoreStatement]
        public UserSettings Settings { get; set; }

        [IgnoreStatement]
        public MailPriority Priority { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        /// <summary>
        /// DateTime properties get the type "date". Their children come from DateTime's own
        /// properties, minus the static UtcNow, Now and Today.
        /// </summary>
        public DateTime PasswordChanged { get; set; }
        public DateTime PasswordExpiration { get; set; }

        [Statement(PropertyName = "PasswordResetLink")]
        public string PasswordResetLink { get; set; }
    }

    public class PeerPasswordChangedLetter : StatementModel
    {
        [IgnoreStatement]
        public UserSettings Settings { get; set; }

        [IgnoreStatement]
        public MailPriority Priority { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        [IgnoreStatement]
        public UserInfo Owner { get; set; }
    }

    public class PeerTwoFactorCodeLetter : StatementModel
    {
        [IgnoreStatement]
        public UserSettings Settings { get; set; }

        [IgnoreStatement]
        public MailPriority Priority { get; set; }

        public string TwoFactorCode { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }
    }

    #endregion


    /// <summary>
    /// Base of every letter model. It turns a model's public properties into StatementAttribute
    /// descriptors, which are cached per instance.
    /// </summary>
    public class StatementModel
    {
        /// <summary>
        /// Only CLR primitives and string count as simple. Decimal, DateTime, enums and other
        /// structs do not, so GetStatement walks them for children.
        /// </summary>
        private bool IsSimple(Type type)
        {
            return type.IsPrimitive || type.Equals(typeof(string));
        }

        /// <summary>
        /// IsCollection looks interfaces up by simple name, matching the non-generic IEnumerable or
        /// ICollection. String and Hashtable match too, which is why string is checked before this
        /// in GetStatementType.
        /// </summary>
        private bool IsCollection(Type type)
        {
            return type.IsArray || type.GetInterface("IEnumerable") != null || type.GetInterface("ICollection") != null;
        }

        /// <summary>
        /// The first matching check wins. Bool gives "boolean" although it is primitive, decimal
        /// and enums fall through to "object", and the remaining primitives such as int or double
        /// give "number".
        /// </summary>
        private string GetStatementType(Type propertyType)
        {
            if (propertyType == typeof(DateTime) || propertyType == typeof(DateTimeOffset))
                return "date";

            if (propertyType == typeof(string))
                return "string";

            if (propertyType == typeof(bool))
                return "boolean";

            if (IsCollection(propertyType))
                return "collection";

            if (!IsSimple(propertyType))
                return "object";

            return "number";
        }

        /// <summary>
        /// Builds one descriptor from the first StatementAttribute on the property, or from a new
        /// one if there is none. Only fields left empty are filled in, so values set in the
        /// attribute win.
        /// </summary>
        private StatementAttribute GetStatement(System.Reflection.PropertyInfo prop, object[] attrs, object model)
        {
            var statement = attrs.Select(x => x as StatementAttribute).FirstOrDefault(x => x != null);
            if (statement == null)
                statement = new StatementAttribute();

            if (string.IsNullOrEmpty(statement.Type))
                statement.Type = GetStatementType(prop.PropertyType);

            if (string.IsNullOrEmpty(statement.PropertyName))
                statement.PropertyName = prop.Name;

            // A space is inserted before each capital and the result is trimmed. For example,
            // "O365Licenses" becomes "O365 Licenses" and "IP" becomes "I P".
            if (string.IsNullOrEmpty(statement.DisplayName))
                statement.DisplayName = System.Text.RegularExpressions.Regex.Replace(prop.Name, "([A-Z])", " $1").Trim();

            // Values are read only when a model is passed. Recursive calls pass a type alone, so
            // child descriptors stay without values.
            if (model != null)
                statement.PropertyValue = prop.GetValue(model);

            // Every non-simple type is walked for child statements, including DateTime, decimal
            // and arrays. Arrays are described by their element type.
            if (!IsSimple(prop.PropertyType))
            {
                if (prop.PropertyType.IsArray)
                {
                    statement.Items = GetStatements(prop.PropertyType.GetElementType()).ToList();
                }
                else if (prop.PropertyType.IsGenericType && IsCollection(prop.PropertyType))
                {
                    // Only the first generic type argument is described. For example,
                    // List<UserLogInfo> is described by UserLogInfo's properties.
                    statement.Items = GetStatements(prop.PropertyType.GenericTypeArguments.First()).ToList();
                }
                else
                {
                    // Non-generic types such as DateTime or decimal are walked as themselves. When
                    // a type refers back to itself, the recursion ends through the cache in
                    // GetStatements.
                    statement.Items = GetStatements(prop.PropertyType).ToList();
                }
            }

            statement.PropertyType = prop.PropertyType;

            // Every StatementLogicAttribute on the property is appended, in the order in which
            // GetCustomAttributes returned them.
            var logics = attrs.Select(x => x as StatementLogicAttribute).Where(x => x != null).ToList();
            foreach (var logic in logics)
            {
                statement.Logics.Add(logic);
            }

            return statement;
        }

        /// <summary>
        /// A per-instance cache keyed by Type.FullName. The first call's list is stored, so any
        /// PropertyValue taken from that call's model remains in the descriptors returned by later
        /// calls for the same type.
        /// </summary>
        private Dictionary<string, IEnumerable<StatementAttribute>> _statementCollection = new Dictionary<string, IEnumerable<StatementAttribute>>();

        /// <summary>
        /// Drops DateTime's static clock properties from the walk of DateTime.
        /// </summary>
        private Dictionary<string, IEnumerable<string>> _ignoreProperies = new Dictionary<string, IEnumerable<string>>
{
    { typeof(DateTime).FullName, new List<string> { "UtcNow", "Now", "Today" } }
};

        private IEnumerable<StatementAttribute> GetStatements(Type type, object model)
        {
            if (_statementCollection.ContainsKey(type.FullName))
                return _statementCollection[type.FullName];

            var statements = new List<StatementAttribute>();

            // The list is cached before it is filled. A recursive call for the same type, such as
            // DateTime.Date, then gets this partly built list instead of recursing without end.
            _statementCollection.Add(type.FullName, statements);

            foreach (var prop in type.GetProperties())
            {
                if (_ignoreProperies.ContainsKey(type.FullName) && 
                    _ignoreProperies[type.FullName].Contains(prop.Name))
                    continue;

                var attrs = prop.GetCustomAttributes(true);
                // A property carrying IgnoreStatementAttribute gets no descriptor at all.
                if (attrs.Any(attr => attr is IgnoreStatementAttribute))
                    continue;

                // Matches by property type, so any Hashtable property takes this path, e.g.
                // PackageSummaryLetter's "Items".
                if (prop.PropertyType == typeof(System.Collections.Hashtable))
                {
                    // The declaring type needs a public parameterless constructor here. Keys come
                    // from that new instance, so for PackageSummaryLetter the 33 keys from
                    // InitializeItems appear, each typed "string" from its empty value. Keys must
                    // be strings and values non-null, or the cast or GetType throws.
                    var t = Activator.CreateInstance(type);
                    var ht = (System.Collections.Hashtable)prop.GetValue(t);
                    foreach (string ds in ht.Keys)
                        statements.Add(new StatementAttribute
                        {
                            PropertyName = ds,
                            Type = GetStatementType(ht[ds].GetType()),
                            DisplayName = System.Text.RegularExpressions.Regex.Replace(ds, "([A-Z])", " $1").Trim(),
                        });
                }
                else
                {
                    var statement = GetStatement(prop, attrs, model);
                    statements.Add(statement);
                }
            }

            return statements;
        }

        /// <summary>
        /// Describes the model's runtime type and fills the top-level values from it. A null model
        /// throws NullReferenceException at GetType.
        /// </summary>
        public IEnumerable<StatementAttribute> GetStatements(object model)
        {
            return GetStatements(model.GetType(), model);
        }

        /// <summary>
        /// Gives a description without values, unless an earlier call on this instance already
        /// cached the type together with a model's values.
        /// </summary>
        public IEnumerable<StatementAttribute> GetStatements(Type type)
        {
            return GetStatements(type, null);
        }
    }
}
