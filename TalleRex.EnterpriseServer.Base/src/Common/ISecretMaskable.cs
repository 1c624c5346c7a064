/*
 * Gives the masked form of a string value, given its property name.
 */
namespace TalleRex.EnterpriseServer.Base.Common
{
    public interface ISecretMaskable
    {
        string MaskSecret(string propertyName, string value);
    }
}
