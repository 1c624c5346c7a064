namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    /// <summary>
    /// A downloaded attachment: its bytes, content type and file name.
    /// </summary>
    public class ConnectWiseApiDocumentDownload
    {
        public byte[] Bytes { get; set; }

        public string ContentType { get; set; }

        public string FileName { get; set; }
    }
}
