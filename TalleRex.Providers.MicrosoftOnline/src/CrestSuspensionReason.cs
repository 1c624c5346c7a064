namespace TalleRex.Providers.MicrosoftOnlineServices
{
    /// <summary>
    /// Suspension reason sent, by name, with a Crest subscription when UpdateSubscription adds or
    /// removes a suspension.
    /// </summary>
    public enum SuspensionReason
    {
        None
    }
}
