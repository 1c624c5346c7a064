/*
 * Plain data for one menu item: display text, key, icon, status icon, two name strings and a flag
 * for adding the item to a URL.
 */
namespace TalleRex.Portal.Code.Models
{
	public class MenuItemModel
    {
        /// <summary>
        /// Display name of item.
        /// </summary>
        public string Text { get; set; }

        public string Key { get; set; }

        public string Icon { get; set; }

        public bool AddItemToUrl { get; set; }

        public string PidName { get; set; }

        public string MidName { get; set; }

        public string StatusIcon { get; set; }
    }
}
