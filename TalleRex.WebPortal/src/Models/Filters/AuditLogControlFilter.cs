/*
 * Holds the audit log grid's filter inputs as strings and converts the date and time texts to
 * DateTime values each time they are read. Start and end dates are required: reading SDate or
 * EDate throws if the text is empty or cannot be parsed. The two time fields are optional and read
 * as null when empty. All conversions share GetDateFromString, which tries the current culture,
 * then the invariant culture, then the culture named in UserCulture.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Web;

namespace TalleRex.WebPortal.Models.Filters
{
    /// <summary>
    /// Paging and sorting inputs come from SortedPageDataTableFilter; this class adds only the
    /// audit log fields.
    /// </summary>
    public class AuditLogControlFilter: SortedPageDataTableFilter
    {

        /// <summary>
        /// /// Culture for datetime
        /// </summary>
        public string UserCulture { get; set; }
        /// <summary>
        /// /// Start date of audit log
        /// </summary>
        public string TxtStartDate { get; set; }
        /// <summary>
        /// Parsed again on every read; throws ArgumentException when TxtStartDate is null or empty.
        /// </summary>
        public DateTime SDate => GetDateFromString(TxtStartDate);
        /// <summary>
        /// /// End date of audit log
        /// </summary>
        public string TxtEndDate { get; set; }
        /// <summary>
        /// Same required-value rule as SDate, applied to TxtEndDate.
        /// </summary>
        public DateTime EDate => GetDateFromString(TxtEndDate);
        /// <summary>
        /// /// Start time of audit log
        /// </summary>
        public string TStartDate { get; set; }
        public DateTime? TSDate
        {
            get
            {
                // An empty time text means no bound, so GetDateFromString, which would throw on
                // it, is never called.
                if(!string.IsNullOrEmpty(TStartDate))
                {
                    return GetDateFromString(TStartDate);
                }

                return null;
            }
        }
        /// <summary>
        /// /// End time of audit log
        /// </summary>
        public string TEndDate { get; set; }
        public DateTime? TEDate
        {
            get
            {
                // Null stands for a missing end time rather than an exception.
                if(!string.IsNullOrEmpty(TEndDate))
                {
                    return GetDateFromString(TEndDate);
                }

                return null;
            }
        }
        /// <summary>
        /// /// Package id of audit log
        /// </summary>
        public int PackageId { get; set; }
        /// <summary>
        /// /// Name of audit log
        /// </summary>
        public string TxtItemName { get; set; }
        /// <summary>
        /// /// Source of audit log
        /// </summary>
        public string DdlSource { get; set; }
        /// <summary>
        /// /// Task of audit log
        /// </summary>
        public string DdlTask { get; set; }
        /// <summary>
        /// /// User id of login user
        /// </summary>
        public int DdlCustomer { get; set; }
        /// <summary>
        /// /// Organization of audit log
        /// </summary>
        public int DdlCustomerOrganization { get; set; }
        /// <summary>
        /// /// Set visibility of information
        /// </summary>
        public bool chbInformation { get; set; }
        /// <summary>
        /// /// Set visibility of warning
        /// </summary>
        public bool chbWarning { get; set; }
        /// <summary>
        /// /// Set visibility of error
        /// </summary>
        public bool chbError { get; set; }
        /// <summary>
        /// /// Get date from the given date string &amp; Culture
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private DateTime GetDateFromString(string date)
        {
            if(string.IsNullOrEmpty(date)) throw new ArgumentException("date");
            // The order of attempts matters. A text that parses in the thread's current culture is
            // taken in that reading, and UserCulture is consulted only when both the
            // current-culture and invariant attempts fail.
            DateTime dt;

            // try to precise parse
            if(DateTime.TryParse(date, out dt))
            {
                return dt;
            }

            // parse using invariant culture
            if(DateTime.TryParse(date,
                CultureInfo.InvariantCulture,
                DateTimeStyles.None, out dt))
            {
                return dt;
            }

            // parse using user culture
            if(!string.IsNullOrEmpty(UserCulture))
            {
                // GetCultureInfo throws CultureNotFoundException for an unknown culture name, so
                // such a name never reaches the FormatException below.
                CultureInfo ci = CultureInfo.GetCultureInfo(UserCulture);
                if(DateTime.TryParse(date, ci,
                    DateTimeStyles.None, out dt))
                {
                    return dt;
                }
            }

            // Reached only when every parse attempt has failed.
            throw new FormatException("Invalid DateTime Format, " + date);
        }
    }
}
