/*
 * Serializable pair of a user's Name and DisplayName.
 */
using System;

namespace TalleRex.Portal.ExchangeOnline.UserControls.Tools
{
    [Serializable]
    public class UserNameItem
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
    }
}
