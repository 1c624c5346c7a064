/*
 * User-defined field definition: an id and a caption.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiSystemUserDefinedField
    {
        public int Id { get; set; }

        public string Caption { get; set; }
    }
}
