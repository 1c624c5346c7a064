using TalleRex.EnterpriseServer.Code.Common.Extensions;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.ParameterAttributes;

/// <summary>
/// Check the access to the user.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class UserIdAttribute : Attribute, IParameterAccessAttribute
{
    /// <summary>
    /// Get or sets whether the user id can be zero.
    /// </summary>
    public bool AllowZero { get; init; }

    /// <summary>
    /// Checks the access to the user.
    /// </summary>
    /// <param name="value">The user identifier or has the UserId property</param>
    /// <param name="securityContext">A security context</param>
    /// <param name="error">An error</param>
    /// <returns>True in case of successful check of access</returns>
    public bool CheckAccess(object value, SecurityContext securityContext, out string error)
    {
        ArgumentNullException.ThrowIfNull(securityContext, nameof(securityContext));
        try
        {
            var userId = value.CastOrGetFromProperty<int>("UserId");
            // The zero check applies only to a raw int. An object whose UserId is 0 passes without
            // any check.
            if (userId == 0 && value is int && !AllowZero)
            {
                // Administrators may pass 0 even when AllowZero is false.
                if (!securityContext.IsAdministrator)
                {
                    error = "A user is required.";
                    return false;
                }
            }

            if (userId != 0)
            {
                securityContext.CheckAccessToUserId(userId);
            }

            error = null;

            return true;
        }
        catch (Exception e)
        {
            // Denials surface the exception's message as the error text.
            error = e.Message;

            return false;
        }
    }
}
