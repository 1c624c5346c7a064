
/*
 * Script-builder counterpart of the Exchange Online command builder. AddIdentity sets the Identity
 * parameter and returns the builder for chaining, and the non-generic class uses object results.
 */
namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
    public class EoRunspaceScript<T> : RunspaceScriptBuilder<T>
    {
        public EoRunspaceScript(string command ) : base(command) {}

        public IRunspaceScriptBuilder<T> AddIdentity(string identity)
        {
            AddParameter("Identity", identity);
            return this;
        }
    }

    public class EoRunspaceScript : EoRunspaceScript<object>
    {
        public EoRunspaceScript(string command) : base(command) { }
    }
}
