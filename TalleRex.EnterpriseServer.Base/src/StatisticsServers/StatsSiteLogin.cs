using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Base.StatisticsServers
{
    /// <summary>
    /// Post picks the HTTP method, with true sending POST and false sending GET. Fields starts as
    /// an empty dictionary, so extra form values can be added without a null check.
    /// </summary>
    public class StatsSiteLogin
    {
        /// <summary>
        /// Gets or sets the URL to the login page.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use POST or GET to login.
        /// </summary>
        public bool Post { get; set; }

        /// <summary>
        /// Gets or sets the name of the password field.
        /// </summary>
        public string PasswordField { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        [SecretField]
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the additional fields.
        /// </summary>
        public Dictionary<string, string> Fields { get; set; } = new Dictionary<string, string>();
    }
}
