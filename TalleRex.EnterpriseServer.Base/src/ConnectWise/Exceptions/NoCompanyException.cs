/*
 * Thrown when no company is found; it carries only the default exception message.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Exceptions
{
    public class NoCompanyException : Exception
    {
        public NoCompanyException() : base()
        {
        }
    }
}
