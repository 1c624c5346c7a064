/*
 * Wraps any exception raised while writing a Pst file in a fixed message and keeps the original as
 * the inner exception.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.Managers
{
    internal class WritePstException : Exception
    {
        public WritePstException(Exception innerException) : base("Exception on writing Pst file happened", innerException)
        {
        }
    }
}
