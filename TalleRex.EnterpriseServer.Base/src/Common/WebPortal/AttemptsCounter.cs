/*
 * Counts attempts per client IP and page in the ASP.NET HttpContext cache and records the distinct
 * user names tried. Both values live under keys derived from a hash of the client IP and page
 * name. Each has a sliding expiration of RememberMinutes, so every write restarts its timer. All
 * members need HttpContext.Current and its Request.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Base.Common.WebPortal
{
    public class AttemptsCounter
    {
        private readonly string _pageName;
        private readonly RechaptchaSettings _rechaptchaSettings;

        public AttemptsCounter(string pageName, RechaptchaSettings rechaptchaSettings) {
            _pageName = pageName;
            _rechaptchaSettings = rechaptchaSettings;
        }

        /// <summary>
        /// True only when the settings are enabled and the count exceeds AttempsCount: with
        /// AttempsCount 3, the fourth AddOne makes it true.
        /// </summary>
        public bool IsEnded => _rechaptchaSettings.Enable && Number > _rechaptchaSettings.AttempsCount;

        public void AddOne(string userName) {
            Number++;
            AddLastUsername(userName);
        }

        public int Number {
            get {
                var number = global::System.Web.HttpContext.Current.Cache[GetAnonymousUserIdentificator(_pageName)];
                // A missing or expired cache entry reads as 0.
                return (int?)number ?? 0;
            }
            set {
                global::System.Web.HttpContext.Current.Cache.Insert(
                    GetAnonymousUserIdentificator(_pageName), value, null,
                    global::System.Web.Caching.Cache.NoAbsoluteExpiration,
                    new TimeSpan(0, _rechaptchaSettings.RememberMinutes, 0));
            }
        }

        public List<string> LastUsernames {
            get  {
                var keys = global::System.Web.HttpContext.Current.Cache[
                    GetAnonymousUserIdentificator(_pageName) + "_Name"
                ] as List<string>;
                return keys ?? new List<string>();
            }
            set  {
                global::System.Web.HttpContext.Current.Cache.Insert(
                    GetAnonymousUserIdentificator(_pageName) + "_Name",
                    value, null,
                    global::System.Web.Caching.Cache.NoAbsoluteExpiration,
                    new TimeSpan(0, _rechaptchaSettings.RememberMinutes, 0));
            }
        }

        /// <summary>
        /// Each user name is kept once, compared case-insensitively; the list is read, extended and
        /// written back, which also renews its expiration.
        /// </summary>
        private void AddLastUsername(string userName) {
            if (LastUsernames.Any(n => n.Equals(userName, StringComparison.InvariantCultureIgnoreCase)))
                return;
            var keys = LastUsernames;
            keys.Add(userName);
            LastUsernames = keys;
        }

        public string GetAnonymousUserIdentificator(string pageName) {
            return GetAnonymousUserIdentificator(pageName, string.Empty);
        }

        public string GetAnonymousUserIdentificator(string pageName, string token) {
            // The cache key is the hash code of IP, page name and token concatenated, written as a
            // decimal string.
            return (GetUserIp() + pageName + token).GetHashCode().ToString();
        }

        private string GetUserIp() {
            var address = global::System.Web.HttpContext.Current.Request.UserHostAddress;
            return address;
        }
    }
}
