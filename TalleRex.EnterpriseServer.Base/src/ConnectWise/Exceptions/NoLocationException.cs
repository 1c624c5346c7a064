/*
 * Raised with a caller-supplied message when a location is missing.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Exceptions
{
    public class NoLocationException : Exception
    {
        public NoLocationException(string message) : base(message)
        {
        }
    }
}
