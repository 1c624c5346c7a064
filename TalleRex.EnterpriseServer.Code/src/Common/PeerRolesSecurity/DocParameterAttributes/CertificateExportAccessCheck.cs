/*
 * Guards certificate exports so that requesting a private-key format needs the
 * CertificatesShowPasswords permission. The export types come from the argument whose parameter
 * carries CertificateExportTypesHelperAttribute. Exports without Key or Pem pass, and a denied
 * private-key export throws UnauthorizedAccessException with MissingPermissionMessage rather than
 * returning false.
 */
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Documentation.Certificates;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code.Data;
using Microsoft.AspNetCore.Mvc.Filters;
using System.Reflection;

namespace TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity.DocParameterAttributes
{
    public class CertificateExportAccessCheck : IParametersAccess
    {
        public const string MissingPermissionMessage = "Exporting private keys (.key/.pem) requires the 'Allow showing passwords in Certificates' permission.";

        public bool HasAccess(PeerPerm peerPerm, ActionExecutingContext context, MethodInfo methodInfo, Defer<IDbContextFactory> dbContextFactory, SecurityContext securityContext, RoleAccessType accessType)
        {
            ArgumentNullException.ThrowIfNull(context);
            ArgumentNullException.ThrowIfNull(methodInfo);
            ArgumentNullException.ThrowIfNull(securityContext);

            var typesParameter = methodInfo.GetParameters()
                .FirstOrDefault(p => p.GetCustomAttribute<CertificateExportTypesHelperAttribute>() != null)
                ?? throw new InvalidOperationException($"Expected attribute '{nameof(CertificateExportTypesHelperAttribute)}' not found in method '{methodInfo.Name}'.");
            // TryGetValue leaves argumentValue null when the argument is absent or the parameter
            // has no name. A null or non-enumerable value fails the pattern below and is allowed.
            context.ActionArguments.TryGetValue(typesParameter.Name ?? string.Empty, out var argumentValue);

            if (argumentValue is not IEnumerable<CertificatesExportTypes> types || !ExportsPrivateKey(types))
            {
                return true;
            }

            if (securityContext.HasPeerPerm(PeerPerm.CertificatesShowPasswords))
            {
                return true;
            }

            throw new UnauthorizedAccessException(MissingPermissionMessage);
        }

        /// <summary>
        /// Public so that other code can apply the same rule. For example, Key alone or a list that
        /// includes Pem returns true, while an empty list returns false.
        /// </summary>
        public static bool ExportsPrivateKey(IEnumerable<CertificatesExportTypes> types)
        {
            ArgumentNullException.ThrowIfNull(types);

            return types.Any(type => type is CertificatesExportTypes.Key or CertificatesExportTypes.Pem);
        }
    }
}
