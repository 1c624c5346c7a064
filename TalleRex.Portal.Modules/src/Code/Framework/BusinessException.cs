/*
 * An Exception subclass that only passes its message to the base constructor.
 */
using System;

namespace TalleRex.Portal.Code.Framework
{
    public class BusinessException : Exception
    {
        public BusinessException(string message) : base(message)
        {
        }
    }
}
