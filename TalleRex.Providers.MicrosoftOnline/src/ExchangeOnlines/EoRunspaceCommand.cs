
/*
 * Exchange Online command builders. AddIdentity sets the Identity parameter and returns the
 * builder so calls can be chained, and the non-generic class fixes the result type to object.
 */
namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
    public class EoRunspaceCommand<T> : RunspaceCommandBuilder<T>
    {
        public EoRunspaceCommand(string command ) : base(command) {}

        public IRunspaceCommandBuilder<T> AddIdentity(string identity)
        {
            AddParameter("Identity", identity);
            return this;
        }
    }

    public class EoRunspaceCommand : EoRunspaceCommand<object>
    {
        public EoRunspaceCommand(string command) : base(command) { }
    }
}
