namespace TalleRex.Core.SevenZip
{
    /// <summary>
    /// The coder property that ISetCoderProperties.SetCoderProperties sets.
    /// </summary>
    public enum CoderPropID
    {
    }
}
