/*
 * Models products and service plans linked many-to-many through MicrosoftProductServicePlan, which
 * holds both ids and both navigation properties. Raw names are turned into display names through
 * Capitalize.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    public class MicrosoftProduct
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string StringId { get; set; }
        public virtual IList<MicrosoftProductServicePlan> MicrosoftProductServicePlans { get; set; }

        public string NameCapitalized => Capitalize(Name);

        /// <summary>
        /// Underscores become spaces and runs of spaces collapse. Words of up to two characters
        /// keep their case, and longer words get an upper-case first letter and lower-case rest, so
        /// "OFFICE_365_E3" gives "Office 365 E3". Null or empty input is returned unchanged.
        /// </summary>
        public static string Capitalize(string words)
        {
            if (string.IsNullOrEmpty(words))
                return words;
            var wordsArray =  words.Replace("_", " ").Split(new char[] { ' ' },  StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < wordsArray.Length; i++)
            {
                wordsArray[i] = wordsArray[i].Length <= 2 ? wordsArray[i] :  char.ToUpperInvariant(wordsArray[i][0]) + wordsArray[i].Substring(1).ToLower();
            }
            return string.Join(" ", wordsArray);
        }
    }

    public class MicrosoftServicePlan
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string StringId { get; set; }
        public virtual IList<MicrosoftProductServicePlan> MicrosoftProductServicePlans { get; set; }

        /// <summary>
        /// Falls back to StringId only when Name is null; an empty Name yields an empty result.
        /// </summary>
        public string NameCapitalized => MicrosoftProduct.Capitalize(Name) ?? StringId;
    }

    public class MicrosoftProductServicePlan
    {
        public string MicrosoftProductId { get; set; }
        public virtual MicrosoftProduct MicrosoftProduct { get; set; }
        public string MicrosoftServicePlanId { get; set; }
        public virtual MicrosoftServicePlan MicrosoftServicePlan { get; set; }
    }
}
