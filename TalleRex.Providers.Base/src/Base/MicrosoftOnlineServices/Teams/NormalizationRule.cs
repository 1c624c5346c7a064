/*
 * Models one dial plan normalization rule: a regex Pattern and a Translation, plus the inputs they
 * are built from. The parameterized constructor turns a leading number, a length, an exact-length
 * flag, a count of digits to strip and a prefix into an anchored pattern with one capture group.
 * Equals compares only Pattern, Translation and IsInternalExtension.
 */
using System;
using System.Collections.Generic;
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    [Serializable]
    public class NormalizationRule : IEquatable<NormalizationRule> {
        /// <summary>
        /// Leaves Pattern and Translation null, and Equals returns false while either is null on
        /// this side.
        /// </summary>
        public NormalizationRule()
        {
            //Default Constructor.
        }
        public NormalizationRule(int? beginWith, int? lengthNullable, bool exactly, int? removeFromStartNullable, string addToBegin) {
            BeginWith = beginWith;
            Length = lengthNullable;
            LengthExactly = exactly;
            RemoveFromStart = removeFromStartNullable;
            AddToBegin = addToBegin;
            Pattern = CalculatePattern();
            // $1 refers to the single group that CalculatePattern builds, so the stripped leading
            // digits are dropped and AddToBegin takes their place.
            Translation = AddToBegin + "$1";
        }

        public int Id { get; set; }
        public int Rank { get; set; }
        [PsObjectProperty]
        public string Description { get; set; }
        [PsObjectProperty]
        public string Pattern { get; set; }
        [PsObjectProperty]
        public string Translation { get; set; }
        [PsObjectProperty]
        public bool IsInternalExtension { get; set; }



        public int? BeginWith { get; set; }
        public int? Length { get; set; }
        public bool LengthExactly { get; set; } = false;
        public int? RemoveFromStart { get; set; }
        public string AddToBegin { get; set; }
        public int DialPlanId { get; set; }
        public DialPlan DialPlan { get; set; }

        public bool Equals(NormalizationRule? other)
        {
            if (other == null)
                return false;

            if (Pattern == null || Translation == null)
                return false;

            if (Pattern.Equals(other.Pattern) && Translation.Equals(other.Translation))
            {
                return IsInternalExtension.Equals(other.IsInternalExtension);
            }

            return false;
        }

        /// <summary>
        /// Spends the strip count on leading BeginWith digits and emits them outside the group,
        /// covering any surplus with \d{n}, then wraps the remaining digits and a length clause in
        /// group 1. For example, BeginWith 12, RemoveFromStart 1 and Length 5, not exact, give
        /// ^1(2\d{3,})$.
        /// </summary>
        private string CalculatePattern()
        {
            var returnValue = "";

            //Find Max Total Length
            int maxLength = Length.GetValueOrDefault();
            int removeLength = RemoveFromStart.GetValueOrDefault();

            //find minimum total length
            string matchDigits = BeginWith == null ? "" : (BeginWith.Value).ToString();
            int minLength = BeginWith == null ? 0 : (BeginWith.Value).ToString().Length;
            int remainingRemoveLength = removeLength;

            while (remainingRemoveLength > 0)
            {
                if (matchDigits.Length > 0)
                {
                    returnValue += matchDigits[0];
                    matchDigits = matchDigits.Remove(0, 1);
                    remainingRemoveLength--;
                    continue;
                }
                else if (remainingRemoveLength > 0)
                {
                    // When the strip count exceeds the BeginWith digits, the rest is matched as
                    // any digits, and remainingRemoveLength keeps that surplus for the length
                    // arithmetic below to subtract.
                    returnValue += $@"\d{{{remainingRemoveLength}}}";
                    break;
                }
            }
            
            if (LengthExactly && maxLength > 0)
            {
                if (maxLength > 0 && maxLength < minLength)
                {
                    // Thrown for an exact Length shorter than the BeginWith digits, for example
                    // BeginWith 123 with Length 2.
                    throw new ApplicationException("The length needs to be longer than the number of digits you are trying to match.");
                }
                if (maxLength > minLength)
                {
                    // For example, BeginWith 9, RemoveFromStart 1 and Length 4, exact, give "9"
                    // and then "(\d{3})", so the pattern is ^9(\d{3})$.
                    returnValue += $@"({matchDigits}\d{{{maxLength - minLength - remainingRemoveLength}}})";
                }
                else
                {
                    if (!string.IsNullOrEmpty(matchDigits)) returnValue += "(" + matchDigits + ")";
                }
            }
            else
            {
                if (maxLength == 0)
                {
                    // A Length of 0 or no Length means any length: only the leftover digits are
                    // fixed, followed by \d*.
                    returnValue += "(" + matchDigits + "\\d*)";
                }
                else if (maxLength > minLength) {
                    returnValue += $@"({matchDigits}\d{{{maxLength - minLength - remainingRemoveLength},}})";
                }
                else
                {
                    returnValue += "(" + matchDigits + "\\d*)";
                }
            }
            return "^" + returnValue + "$";
        }
    }
}
