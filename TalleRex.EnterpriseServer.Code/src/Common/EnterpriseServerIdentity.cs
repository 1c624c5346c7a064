/*
 * A claims identity whose name is fixed at construction; the authentication type, "password" by
 * default, is passed to the base class.
 */
using System.Security.Claims;

namespace TalleRex.EnterpriseServer.Code.Common;

public class EnterpriseServerIdentity : ClaimsIdentity
{
    public EnterpriseServerIdentity(string? name, string? authType = "password") : base(authType) => Name = name;

    public string? AuthenticationType => "Enterprise Server";

    public bool IsAuthenticated => true;

    public override string? Name { get; }
}
