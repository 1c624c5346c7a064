/*
 * Exception type whose only constructor passes its message to Exception.
 */
namespace TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;

public class ManageEngineSdpOAuthException : Exception
{
    public ManageEngineSdpOAuthException(string message) : base(message)
    {
    }
}
