/*
 * Plain data holder for a file's id, name, size and Base64 text, with no validation.
 */
namespace TalleRex.EnterpriseServer
{
    public class BrilalinFileInfo
    {
        public int FileId { get; set; }
        public string Base64 { get; set; }
        public string Name { get; set; }
        public int Size { get; set; }

    }
}
