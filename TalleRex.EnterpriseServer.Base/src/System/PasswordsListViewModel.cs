using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Base.System
{
    /// <summary>
    /// The passwords list that a public link opens; on an expired or refused link only the owner and the error.
    /// </summary>
    public class PasswordsListViewModel
    {
        /// <summary>
        /// The owner of the list, whose branding the page takes.
        /// </summary>
        public UserInfo Customer { get; set; }

        public string AccessLink { get; set; }

        public List<PasswordsAccessTokenViewDbModel> Passwords { get; set; }

        public ErrorType ErrorType { get; set; }

        public string ErrorMessage { get; set; }
    }
}
