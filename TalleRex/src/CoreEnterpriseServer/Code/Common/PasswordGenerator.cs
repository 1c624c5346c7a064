using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace TalleRex.CoreEnterpriseServer.Code.Common
{
    /// <summary>
    /// This class generates random password based on the passed values of the password
    /// total length and the number of non-alphanumeric characters
    /// </summary>
    public class PasswordGenerator
    {
        public static string GenerateRandomPassword(int length, int numberOfNonAlphanumericCharacters)
        {
            string[] chars = new[] { "ABCDEFGHJKLMNOPQRSTUVWXYZ", "abcdefghijkmnopqrstuvwxyz", "0123456789", "!@$?_" };//Chars To Select from
            SecureRandom rd = new SecureRandom();
            List<char> pwdChars = new List<char>();
            // With an empty list Next(0, 0) returns 0, so each insert lands in range; the four
            // inserts guarantee one upper, lower, digit and symbol.
            pwdChars.Insert(rd.Next(0, pwdChars.Count), chars[0][rd.Next(0, chars[0].Length)]);
            pwdChars.Insert(rd.Next(0, pwdChars.Count), chars[1][rd.Next(0, chars[1].Length)]);
            pwdChars.Insert(rd.Next(0, pwdChars.Count), chars[2][rd.Next(0, chars[2].Length)]);
            pwdChars.Insert(rd.Next(0, pwdChars.Count), chars[3][rd.Next(0, chars[3].Length)]);
            // The loop runs until the length is reached and the count of non-alphanumeric characters is at
            // least numberOfNonAlphanumericCharacters; a length below 4 still yields 4 characters.
            for (int i = pwdChars.Count; i < length || pwdChars.Count(c => chars[3].IndexOf(c) >= 0) < numberOfNonAlphanumericCharacters; i++)
            {
                string rcs = chars[rd.Next(0, chars.Length)];
                // The insert index is drawn from 0 to Count - 1, so a new character is never
                // appended after the current last one.
                pwdChars.Insert(rd.Next(0, pwdChars.Count), rcs[rd.Next(0, rcs.Length)]);
            }
            return new string(pwdChars.ToArray());
        }

        private sealed class SecureRandom
        {
            private static readonly RandomNumberGenerator Generator = RandomNumberGenerator.Create();

            public int Next(int minValue, int maxValue)
            {
                // An empty or inverted range returns minValue instead of throwing.
                if (maxValue <= minValue)
                {
                    return minValue;
                }
                var bytes = new byte[4];
                Generator.GetBytes(bytes);
                var range = (uint)(maxValue - minValue);
                // Modulo of a 32-bit value, e.g. range 25 gives 0 to 24.
                return minValue + (int)(BitConverter.ToUInt32(bytes, 0) % range);
            }
        }
    }
}
