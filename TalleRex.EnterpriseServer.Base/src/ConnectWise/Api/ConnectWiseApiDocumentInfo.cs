/*
 * Document metadata: id, file name and length.
 */
namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiDocumentInfo
    {
        public int Id { get; set; }

        public string FileName { get; set; }

        public long Length { get; set; }
    }
}
