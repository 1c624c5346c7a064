// Stand-in for Microsoft.Office.Interop.Outlook (the Outlook COM interop assembly): only the members
// the desktop agent calls. Outlook itself is a desktop program this machine does not have, so
// creating the application fails the way it does where Outlook is not installed (the COM class is
// not registered), and the agent's "no Outlook" paths run.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public class Application
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public Application()
        {
            throw new COMException("Class not registered: Outlook.Application is not installed.", REGDB_E_CLASSNOTREG);
        }

        public string Version { get; }

        public Explorers Explorers { get; }
    }

    public class Explorers
    {
        public int Count { get; }

        public Explorer this[object index] => null;
    }

    public class Explorer
    {
        public void Close()
        {
        }
    }
}
