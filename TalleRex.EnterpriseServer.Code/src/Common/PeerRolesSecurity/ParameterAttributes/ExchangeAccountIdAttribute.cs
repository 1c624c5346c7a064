/*
 * Guards an Exchange-account parameter by handing the account id to the security context, and
 * turns any exception that the check throws into a false result with an error message.
 */
#nullable disable
using TalleRex.EnterpriseServer.Code.Common.Extensions;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

[AttributeUsage(AttributeTargets.Parameter)]
public sealed class ExchangeAccountIdAttribute : Attribute, IParameterAccessAttribute
{
    public bool CheckAccess(object value, SecurityContext securityContext, out string error)
    {
        ArgumentNullException.ThrowIfNull(securityContext);

        try
        {
            if (value != null)
            {
                // Takes the id directly, or from an AccountId or Id property. A null value is
                // skipped.
                securityContext.CheckAccessToExchangeAccount(value.CastOrGetFromProperty<int>("AccountId", "Id"));
            }

            error = null;
            return true;
        }
        catch (Exception)
        {
            // The caught exception is discarded, so every failure reports this one fixed text.
            error = "Access to the account is denied.";
            return false;
        }
    }
}
