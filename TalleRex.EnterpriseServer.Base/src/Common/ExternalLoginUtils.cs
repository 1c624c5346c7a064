/*
 * Marks a stored password hash as an external login by putting a fixed marker in front of it, and
 * checks a supplied password by removing that marker and comparing the rest to the stored value.
 */
namespace TalleRex.EnterpriseServer.Base.Common
{
    public class ExternalLoginUtils
    {
        private const string ExternalLoginPasswordPrefix = "805727770055458984e649fb7d7f350a_";

        public static string PrepareExternalLoginPasswordByHash(string passwordHash)
        {
            return ExternalLoginPasswordPrefix + passwordHash;
        }

        public static bool ExternalPasswordCorrect(string password, string dbPassword)
        {
            // All three conditions must hold: the prefix is present, the remainder equals
            // dbPassword exactly, and dbPassword is non-empty. A null or empty stored value
            // therefore never passes.
            return IsExternalLogin(password) && dbPassword == password.Substring(ExternalLoginPasswordPrefix.Length) && dbPassword?.Length > 0;
        }

        public static bool IsExternalLogin(string password)
        {
            return password?.StartsWith(ExternalLoginPasswordPrefix) ?? false;
        }
    }
}
