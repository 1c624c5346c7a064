/*
 * An item with an id and a privacy flag, whose access status can be set.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.Access
{
    public interface IAccess
    {
        int Id { get; }
        bool IsPrivate { get; }
        AccessStatus Access { get; set; }
    }
}
