namespace TalleRex.Core.SevenZip
{
    /// <summary>
    /// The coder property that ISetCoderProperties.SetCoderProperties sets; declared by no folder of the first commit,
    /// and no line names a member.
    /// </summary>
    public enum CoderPropID
    {
    }
}
