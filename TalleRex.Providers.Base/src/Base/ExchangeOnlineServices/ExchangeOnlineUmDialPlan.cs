/*
 * Serializable dial plan description with a name, a digit count, a SIP resource identifier flag
 * and a URI type.
 */
using TalleRex.Providers.Base.ExchangeOnlineServices.Enums;
using System;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class ExchangeOnlineUmDialPlan
    {

        public string Name { get; set; }

        /// <summary>
        /// Digits is a plain int and reads 0 when unset.
        /// </summary>
        public int Digits { get; set; }

        public bool SipResourceIdentifierRequired { get; set; }

        public ExchangeOnlineUmDialPlanUriTypes UriType { get; set; }
    }
}
