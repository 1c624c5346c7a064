/*
 * Bundles a user id with an untyped argument array for starting a thread.
 */
namespace TalleRex.EnterpriseServer.Base.Scheduling
{
    public class ThreadStartParameters
    {
        public int UserId { get; set; }
        public object[] Parameters { get; set; }
    }
}
