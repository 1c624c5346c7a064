using System;

namespace TalleRex.Providers.Base.EmailSecurity
{
    [Serializable]
    public class EmailSecurityResult
    {
        public string Result { get; set; }
        public EmailSecurityStatus Status { get; set; }

        /// <summary>
        /// The default state is None with no result text.
        /// </summary>
        public EmailSecurityResult()
        {
            Status = EmailSecurityStatus.None;
            Result = null;
        }

        public EmailSecurityResult(EmailSecurityStatus status, string result)
        {
            Status = status;
            Result = result;
        }

        /// <summary>
        /// Returns a new instance on each read, so changing it affects no one else.
        /// </summary>
        public static EmailSecurityResult None => new EmailSecurityResult(EmailSecurityStatus.None, null);

        public EmailSecurityResult(EmailSecurityStatus status) : this(status, null)
        {
        }

    }
}
