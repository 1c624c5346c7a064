/*
 * Exception that carries only a message.
 */
using System;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.PartnerCenter
{
    public class CynedexPartnerException : Exception
    {
        /// <summary>
        /// The text is passed straight to the Exception base constructor.
        /// </summary>
        public CynedexPartnerException(string errorMessage) : base(errorMessage)
        {
        }
    }
}
