namespace TalleRex.Providers.Base.ExchangeOnlineServices.Enums
{
    /// <summary>
    /// Summary description for ExchangeOnlineUmDialPlanUriTypes
    /// </summary>
    public enum ExchangeOnlineUmDialPlanUriTypes
    {
        /// <summary>
        /// Members rely on implicit values starting at zero, so inserting one shifts the numbers of
        /// those after it.
        /// </summary>
        TelExtn,
        E164,
        SipName,
        // The portal's name for a SIP dial plan.
        Sip = SipName
    }
}
