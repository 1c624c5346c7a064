/*
 * Tracks who holds a stream: nobody yet, a reader, a writer, or closed.
 */
using System.Diagnostics.Contracts;

namespace System.IO
{
    internal enum StreamConsumer
    {
        Undefined,
        Reader,
        Writer,
        Closed,
    }
}
