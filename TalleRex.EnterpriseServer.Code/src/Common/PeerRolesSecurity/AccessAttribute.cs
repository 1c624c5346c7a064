using System.Reflection;
using Microsoft.AspNetCore.Mvc.Filters;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;
using TalleRex.EnterpriseServer.Code.Data;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;

/// <summary>
/// The base of the attributes that secure an endpoint; an action with none of them is reported as
/// unsecured at start-up.
/// </summary>
public abstract class AccessBaseAttribute : Attribute
{
    public abstract bool CheckAccess(
        SecurityContext securityContext,
        ActionExecutingContext context,
        MethodInfo methodInfo,
        Defer<IDbContextFactory> dbContextFactory);
}

/// <summary>
/// Why one <see cref="AccessAttribute"/> refused; of several refusals the lowest value is reported.
/// </summary>
public enum AccessDenialReason
{
    AccountInvalid,
    NotOnChanel,
    WrongAccountType,
    DenyPredicate,
    NoPerms
}

/// <summary>
/// One refusal; AccountErrorCode is the account's business error code when Reason is AccountInvalid.
/// </summary>
public sealed record AccessDenial(AccessDenialReason Reason, int AccountErrorCode);

/// <summary>
/// The caller needs the peer permission at the access level; WebDav is checked on its channel. An
/// optional <see cref="IParametersAccess"/> type then decides on the action's arguments, and
/// AccountTypes narrows the account types that may call. Several attributes on one action are
/// alternatives: one success is enough.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
public class AccessAttribute : AccessBaseAttribute
{
    public AccessAttribute(PeerPerm perm, RoleAccessType accessType = RoleAccessType.View, Type checkAccess = null)
    {
        Perm = perm;
        AccessType = accessType;
        ParametersAccessType = checkAccess;
    }

    public AccessAttribute(int perm, RoleAccessType accessType = RoleAccessType.View, Type checkAccess = null)
        : this((PeerPerm)perm, accessType, checkAccess)
    {
    }

    public PeerPerm Perm { get; }

    public RoleAccessType AccessType { get; }

    /// <summary>
    /// A class implementing <see cref="IParametersAccess"/>, or null.
    /// </summary>
    public Type ParametersAccessType { get; }

    /// <summary>
    /// The account types that may call; None leaves every account type in.
    /// </summary>
    public PeerPermContext AccountTypes { get; set; }

    /// <summary>
    /// Further peer permissions the caller must hold as well, at the same access level (e.g. the password items
    /// beside Passwords); empty by default.
    /// </summary>
    public PeerPerm[] AlsoRequires { get; set; } = [];

    public bool HasRequiredPeerPerms(SecurityContext securityContext)
        => securityContext.HasPeerPerm(Perm, AccessType) && AlsoRequires.All(p => securityContext.HasPeerPerm(p, AccessType));

    /// <summary>
    /// Only the account-type bits (Admin, Reseller, Customer) of AccountTypes narrow the callers.
    /// </summary>
    public bool AllowsAccountType(PeerPermContext accountType)
    {
        var allowed = AccountTypes & PeerPermContext.All;
        return allowed == PeerPermContext.None || (allowed & accountType) != PeerPermContext.None;
    }

    public string DescribeRequiredPeerPerms()
        => String.Join(",", new[] { Perm }.Concat(AlsoRequires).Select(p => $"{p}:{AccessType}"));

    public override bool CheckAccess(SecurityContext securityContext, ActionExecutingContext context, MethodInfo methodInfo,
        Defer<IDbContextFactory> dbContextFactory)
        => CheckAccess(securityContext, context, methodInfo, dbContextFactory, out _);

    public bool CheckAccess(SecurityContext securityContext, ActionExecutingContext context, MethodInfo methodInfo,
        Defer<IDbContextFactory> dbContextFactory, out AccessDenial denial)
    {
        denial = null;

        if (Perm == PeerPerm.WebDav)
        {
            if (!securityContext.HasWebDavChannelAccess(Perm, AccessType))
            {
                denial = new AccessDenial(AccessDenialReason.NotOnChanel, 0);
                return false;
            }
        }
        else if (!HasRequiredPeerPerms(securityContext))
        {
            denial = new AccessDenial(AccessDenialReason.NoPerms, 0);
            return false;
        }

        int accountResult = securityContext.CheckAccount(DemandAccount.NotDemo);
        if (accountResult < 0)
        {
            denial = new AccessDenial(AccessDenialReason.AccountInvalid, accountResult);
            return false;
        }

        if (!AllowsAccountType(securityContext.AccountType))
        {
            denial = new AccessDenial(AccessDenialReason.WrongAccountType, 0);
            return false;
        }

        if (ParametersAccessType != null)
        {
            var parametersAccess = (IParametersAccess)Activator.CreateInstance(ParametersAccessType);
            if (!parametersAccess.HasAccess(Perm, context, methodInfo, dbContextFactory, securityContext, AccessType))
            {
                denial = new AccessDenial(AccessDenialReason.DenyPredicate, 0);
                return false;
            }
        }

        return true;
    }
}

/// <summary>
/// A gate that does not depend on a peer permission: the <see cref="IAnyRoleParametersAccess"/> type
/// decides. Every such attribute on an action must pass.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
public class AnyRoleAccessAttribute(Type parametersAccessType) : AccessBaseAttribute
{
    public Type ParametersAccessType { get; } = parametersAccessType;

    public override bool CheckAccess(SecurityContext securityContext, ActionExecutingContext context, MethodInfo methodInfo,
        Defer<IDbContextFactory> dbContextFactory)
    {
        var parametersAccess = (IAnyRoleParametersAccess)Activator.CreateInstance(ParametersAccessType);
        return parametersAccess.HasAccess(context, methodInfo, dbContextFactory, securityContext);
    }
}

/// <summary>
/// An endpoint open without sign-in; it counts as secured for the start-up report.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class AnonymousAccessAttribute : AccessBaseAttribute
{
    public override bool CheckAccess(SecurityContext securityContext, ActionExecutingContext context, MethodInfo methodInfo,
        Defer<IDbContextFactory> dbContextFactory) => true;
}
