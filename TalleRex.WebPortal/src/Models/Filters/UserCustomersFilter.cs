/*
 * Sorted, paged filter with status and role ids that read as 0 until set.
 */
namespace TalleRex.WebPortal.Models.Filters
{
    public class UserCustomersFilter : SortedPageDataTableFilter
    {
        /// <summary>
        /// Null only until first set; setters always store a number, and getters turn null into 0.
        /// </summary>
        private int? _statusId = null;
        private int? _roleId = null;

        public int StatusId
        {
            get
            {
                return _statusId ?? 0;
            }
            set
            {
                _statusId = value;
            }
        }

        public int RoleId
        {
            get
            {
                return _roleId ?? 0;
            }
            set
            {
                _roleId = value;
            }
        }
    }
}
