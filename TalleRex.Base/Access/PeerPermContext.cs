using System;

namespace TalleRex.Base.Access
{
    /// <summary>
    /// The account types a permission applies to, and the account type of a caller. The catalog of
    /// migration 5028 stores them as 1 Admin, 2 Reseller, 4 Customer (3 admin or reseller, 7 all);
    /// the other members are further scopes an endpoint may name.
    /// </summary>
    [Flags]
    public enum PeerPermContext
    {
        None = 0,
        Administrator = 1,
        Admin = Administrator,
        MasterPeer = Administrator,
        Reseller = 2,
        Customer = 4,
        AdminOrReseller = Administrator | Reseller,
        All = Administrator | Reseller | Customer,
        Any = All,
        Caller = 1 << 3,
        Account = 1 << 4,
        EnterpriseServer = 1 << 5,
        EnterpriseUser = 1 << 6,
        HfAdmin = 1 << 7,
        Hosted = 1 << 8,
        HostingAdmin = 1 << 9,
        IsManagedService = 1 << 10,
        Organizations = 1 << 11,
        org = Organizations,
        Partner = 1 << 12,
        PeerAdminAccountAccess = 1 << 13,
        Provider = 1 << 14,
        ProviderAdmin = 1 << 15,
        Regular = 1 << 16,
        ResellerUser = 1 << 17,
        Server = 1 << 18,
        ServiceOnly = 1 << 19,
        ServiceProvider = 1 << 20,
        Servicelevel = 1 << 21,
        Space = 1 << 22,
        Standalone = 1 << 23,
        Tenant = 1 << 24,
        User = 1 << 25,
        // esOrganizations: only a System account may change the protected Azure security report flags.
        System = 1 << 26
    }

    /// <summary>
    /// How a permission is granted; its full grant is 2 for Boolean, 22 for OnOff and 50 otherwise.
    /// IsPresent is a bare checkbox: any level above none reads as View.
    /// </summary>
    public enum PeerPermType
    {
        Standard = 0,
        Boolean = 1,
        OnOff = 2,
        IsPresent = 3
    }

    /// <summary>
    /// Where a <see cref="PeerPerm"/> is stored (Page, Control), how it is granted, and which account
    /// types may hold it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class PeerPermAttribute : Attribute
    {
        public PeerPermAttribute(string page, string control = "", PeerPermType type = PeerPermType.Standard,
            PeerPermContext context = PeerPermContext.All)
        {
            Page = page;
            Control = control;
            Type = type;
            Context = context;
        }

        public string Page { get; }

        public string Control { get; }

        public PeerPermType Type { get; }

        public PeerPermContext Context { get; }
    }

    public static class PeerPermExtensions
    {
        /// <summary>
        /// The member's [PeerPerm] attribute, or, when it has none, one with the member's name as
        /// Page, no Control, Standard type and every account type.
        /// </summary>
        public static PeerPermAttribute GetAttr(this PeerPerm perm)
        {
            var name = perm.ToString();
            var field = typeof(PeerPerm).GetField(name);
            var attr = field == null ? null : (PeerPermAttribute)Attribute.GetCustomAttribute(field, typeof(PeerPermAttribute));
            return attr ?? new PeerPermAttribute(name);
        }

        /// <summary>
        /// True when an account of the given type may hold the permission.
        /// </summary>
        public static bool IsAvailableTo(this PeerPerm perm, PeerPermContext accountType)
        {
            return (perm.GetAttr().Context & accountType) != 0;
        }
    }
}
