/*
 * Like ISecretMaskable, but for a value of any type, returned as object.
 */
namespace TalleRex.EnterpriseServer.Base.Common
{
    public interface ISecretObjectMaskable
    {
        object MaskSecretValue(string propertyName, object value);
    }
}
