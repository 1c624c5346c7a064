/*
 * Declares an empty type with no members or behavior.
 */
namespace TalleRex.EnterpriseServer
{
    public class NullIPAddress
    {
        
    }
}
