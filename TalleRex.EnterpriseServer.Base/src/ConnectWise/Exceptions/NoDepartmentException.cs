/*
 * Raised with a caller-supplied message when a department is missing.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Exceptions
{
    public class NoDepartmentException : Exception
    {
        public NoDepartmentException(string message) : base(message)
        {
        }
    }
}
