/*
 * Sign-in destination, and the request context a handler uses: URL, query values, session storage
 * and redirect.
 */
using Newtonsoft.Json;
using System;
using TalleRex.Providers.Base.Common;
using System.Xml.Serialization;

namespace TalleRex.EnterpriseServer.Base.ExternalLogin
{
    public enum ExternalLoginDest
    {
        WebDav = 1,
        CorePortal = 2,
        /// <summary>
        /// Portal, User and Panel equal CorePortal 2, and Exchange equals WebDav 1, so only two
        /// destinations exist and 0 is unnamed.
        /// </summary>
        Portal = CorePortal,
        Exchange = WebDav,
        User = CorePortal,
        Panel = CorePortal, // the control panel's (portal's) own sign-in, as its account screens name it
    }

    public interface IExternalLoginContext
    {
        Uri RequestUrl { get; }

        void SetSession(string key, object value);

        object GetSession(string key);

        void Redirect(string url);

        string GetRequestQueryValue(string key);

        KeyValue[] GetRequestQueryValues();
    }
}
