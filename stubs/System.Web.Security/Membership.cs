// Stands in for System.Web.Security.Membership (.NET Framework, System.Web): only
// GeneratePassword, which the callers use to make initial passwords.
using System.Security.Cryptography;

namespace System.Web.Security
{
    public static class Membership
    {
        private const string Alphanumeric = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        private const string Punctuation = "!@#$%^&*()_-+=[{]};:>|./?";

        /// <summary>
        /// A random password of <paramref name="length"/> characters (1 to 128) holding at least
        /// <paramref name="numberOfNonAlphanumericCharacters"/> punctuation characters.
        /// </summary>
        public static string GeneratePassword(int length, int numberOfNonAlphanumericCharacters)
        {
            if (length < 1 || length > 128)
                throw new ArgumentException("The length must be between 1 and 128.", nameof(length));
            if (numberOfNonAlphanumericCharacters > length || numberOfNonAlphanumericCharacters < 0)
                throw new ArgumentException("The count of non-alphanumeric characters must be between 0 and the length.", nameof(numberOfNonAlphanumericCharacters));

            var chars = new char[length];
            using (var random = RandomNumberGenerator.Create())
            {
                for (var i = 0; i < length; i++)
                {
                    var pool = i < numberOfNonAlphanumericCharacters ? Punctuation : Alphanumeric + Punctuation;
                    chars[i] = pool[Next(random, pool.Length)];
                }
                // Shuffle so the punctuation does not always lead.
                for (var i = length - 1; i > 0; i--)
                {
                    var j = Next(random, i + 1);
                    var c = chars[i];
                    chars[i] = chars[j];
                    chars[j] = c;
                }
            }
            return new string(chars);
        }

        private static int Next(RandomNumberGenerator random, int maxExclusive)
        {
            var bytes = new byte[4];
            random.GetBytes(bytes);
            return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)maxExclusive);
        }
    }
}
