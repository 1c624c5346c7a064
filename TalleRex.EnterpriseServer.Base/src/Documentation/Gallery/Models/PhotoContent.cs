/*
 * Raw photo bytes paired with their content type string.
 */
namespace TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models;

public class PhotoContent
{
    public byte[] Content { get; set; }
    public string ContentType { get; set; }
}
