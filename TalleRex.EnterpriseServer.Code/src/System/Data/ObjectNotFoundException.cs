/*
 * Exception that carries only a message, handed straight to the base Exception.
 */
using System;

namespace System.Data
{
    public class ObjectNotFoundException : Exception
    {
        public ObjectNotFoundException(string msg) : base(msg) { }
    }
}
