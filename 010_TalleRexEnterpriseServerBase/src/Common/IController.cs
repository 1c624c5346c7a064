namespace TalleRex.EnterpriseServer.Base.Common
{
    /// <summary>
    /// Marks the enterprise server's controller contracts and classes; it has no members of its own.
    /// Written from its callers (015's controller interfaces derive from it).
    /// </summary>
    public interface IController
    {
    }
}
