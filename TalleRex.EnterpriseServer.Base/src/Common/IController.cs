namespace TalleRex.EnterpriseServer.Base.Common
{
    /// <summary>
    /// Marks the enterprise server's controller contracts and classes; it has no members of its own.
    /// </summary>
    public interface IController
    {
    }
}
