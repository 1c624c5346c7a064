/*
 * Exception built from a message only, which is passed straight to the base.
 */
using System;

namespace TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter
{
    public class CynedexPartnerException : Exception
    {
        public CynedexPartnerException(string errorMessage) : base(errorMessage)
        {
        }
    }
}
