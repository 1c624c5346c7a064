/*
 * Thrown when a named opportunity stage is not found; the stage name appears in the message.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Exceptions
{
    public class NoStagesException : Exception
    {
        public NoStagesException(string stage) : base($"Stage '{stage}' isn't exist")
        {
        }
    }
}
