/*
 * Declares a serializable exception that keeps a message and the inner exception behind it, and a
 * holder of string constants whose values equal their own names.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace TalleRex.Core.Common.Providers.Base.Belnetia
{
	[Serializable]
	public class BelnetiaClientAPIException : Exception
	{
		public BelnetiaClientAPIException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class BelnetiaConstants
    {
        /// <summary>
        /// Each value spells out its constant's name, so renaming a constant leaves the string
        /// unchanged unless the literal is edited too.
        /// </summary>
        public const string ApiUrl = "ApiUrl";
        public const string ClientId = "ClientId";
        public const string ClientSecret = "ClientSecret";

        public const string UserName = "UserName";
        public const string Password = "Password";

        public const string KeyCode = "KeyCode";

        public const string AllowSitesImport = "AllowSitesImport";
    }
}
