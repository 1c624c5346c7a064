/*
 * Generic subclass of WSE3ServiceProxy that adds no members; T must derive from ServiceProxy.
 */
namespace TalleRex.Core.Web
{
    public class SpecificWSE3ServiceProxy<T> : WSE3ServiceProxy where T : ServiceProxy
    {
    }
}
