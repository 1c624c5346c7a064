/*
 * Empty placeholder type with only a parameterless constructor.
 */
namespace TalleRex.EnterpriseServer
{
    public class NullIPAddress
    {
        #region Constructors

        public NullIPAddress()
        {
        }

        #endregion
    }
}
