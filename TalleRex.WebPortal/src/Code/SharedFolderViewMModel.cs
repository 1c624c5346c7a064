/*
 * Carries the fields of one shared folder for display (identifiers, name, URL, quota, size, used
 * space, drive letter and selection state) and has no behaviour of its own.
 */
using System.Web;

namespace TalleRex.WebPortal.Code
{
    public class SharedFolderViewMModel
    {
        public int Id { get; set; } 

        public int FRSMQuotaMB { get; set; }

        public string Name { get; set; }
        public string Url { get; set; }
        public bool IsSelected { get; set; }
        public long Size { get; set; }
        public long UsedSpaceInPer { get; set; }

        public int OrganizationId { get; set; } 

        public string DriverLetter { get; set; } 

        public int AccountID { get; set; }
    }
}
