/*
 * Serializable holder for one email address and two flags: whether it is the primary address and
 * whether it is the user principal name. Each property reads and writes its private backing field,
 * and both flags default to false.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.ExchangeServer
{
    [Serializable]
    public class ExchangeEmailAddress
    {

        private string emailAddress;
        private bool isPrimary;
        private bool iSuserPrincipalName;

        public string EmailAddress
        {
            get { return emailAddress; }
            set { emailAddress = value; }
        }

        public bool IsPrimary
        {
            get
            {
                return isPrimary;
            }
            set
            {
                isPrimary = value;
            }
        }

        public bool IsUserPrincipalName
        {
            get { return iSuserPrincipalName; }
            set { iSuserPrincipalName = value; }
        }
    }
}
