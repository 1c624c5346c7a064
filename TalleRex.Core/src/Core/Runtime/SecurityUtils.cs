using System.Security;

namespace TalleRex.Core
{
    /// <summary>
    /// Security helpers of the runtime.
    /// </summary>
    public static class SecurityUtils
    {
        /// <summary>The text as a read-only SecureString, as PowerShell credentials take it.</summary>
        public static SecureString ConvertToSecureString(string text)
        {
            var secure = new SecureString();
            foreach (var c in text ?? "")
                secure.AppendChar(c);
            secure.MakeReadOnly();
            return secure;
        }
    }
}
