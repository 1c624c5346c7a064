/*
 * Stream access modes: Read, Write, and a separate WriteOnly choice.
 */
using System.IO.Pipes;
using System.Security.Cryptography;

namespace System.IO
{
    public enum StreamModes
    {
        Read,
        Write,
        WriteOnly,
    }
}
