/*
 * An exception raised when a requested object cannot be found.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.Common.Managers;

public class ObjectNotFoundException : Exception
{
    public ObjectNotFoundException(string msg) : base(msg) { }
}
