/*
 * Username rules, either left at their defaults or parsed from one semicolon-separated string.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Users
{
    public class UsernamePolicy
    {
        public bool Enabled { get; set; }
        public string AllowedSymbols { get; set; } = @"a-zA-Z0-9\.\_";

        /// <summary>
        /// -1 is the value kept whenever no length is parsed.
        /// </summary>
        public int MinLength { get; set; } = -1;
        public int MaxLength { get; set; } = -1;

        public string Prefix { get; set; }

        public string Suffix { get; set; }

        public UsernamePolicy()
        { 
        }

        public UsernamePolicy(string policyValue) 
        {
            if (string.IsNullOrEmpty(policyValue))
            {
                return;
            }

            // Fields are set one at a time, so a bad or missing field stops parsing there. Earlier
            // fields stay set and later ones keep their defaults.
            try
            {
                // The string has six fields in order: enabled, extra symbols, minimum length,
                // maximum length, prefix and suffix. For example, "true;-;3;20;u_;" sets lengths 3
                // and 20 and prefix u_.
                var values = policyValue.Split(';');
                Enabled = bool.Parse(values[0]);
                // Appends to the default character set rather than replacing it.
                AllowedSymbols += values[1];
                MinLength = int.Parse(values[2]);
                MaxLength = int.Parse(values[3]);
                Prefix = values[4];
                Suffix = values[5];
            }
            catch
            { 
            }
        }
    }
}
