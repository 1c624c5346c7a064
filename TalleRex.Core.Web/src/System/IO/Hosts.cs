/*
 * Says which side of a connection runs the code: server or client.
 */
using System.IO.Pipes;

namespace System.IO
{
    public enum Hosts
    {
        Server,
        Client
    }
}
