/*
 * A plain exception that carries only a caller-supplied message and adds no fields or behaviour.
 */
using System;

namespace System.Data
{
    public class ObjectNotFoundException : Exception
    {
        public ObjectNotFoundException(string msg) : base(msg) { }
    }
}
