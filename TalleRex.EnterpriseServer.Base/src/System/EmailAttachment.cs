namespace TalleRex.EnterpriseServer.Base.System
{
    /// <summary>
    /// A file sent with esSystem/SendMail; the server turns each one into a mail attachment from
    /// its bytes, file name and content type.
    /// </summary>
    public class EmailAttachment
    {
        public byte[] Bytes { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
