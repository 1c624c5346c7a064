/*
 * Email security direction, where Inbound is 0 and Outbound is 1.
 */
namespace TalleRex.CoreEnterpriseServer.Base.EmailSecurity
{
    public enum EmailSecurityType
    {
        Inbound,
        Outbound
    }
}
