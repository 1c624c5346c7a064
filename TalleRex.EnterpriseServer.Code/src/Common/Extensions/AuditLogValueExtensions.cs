using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace TalleRex.EnterpriseServer.Code.Common.Extensions
{
    /// <summary>
    /// Values as an entity's columns take them (AuditLogController.CreateAuditLogEntry): a task's local time as a
    /// datetimeoffset, a text cut to its column's length.
    /// </summary>
    public static class AuditLogValueExtensions
    {
        /// <summary>The time with its offset; a time of unspecified kind counts as local, as BackgroundTask's times are.</summary>
        public static DateTimeOffset ToDateTimeOffset(this DateTime value)
        {
            if (value == DateTime.MinValue || value == DateTime.MaxValue)
                return new DateTimeOffset(DateTime.SpecifyKind(value, DateTimeKind.Unspecified), TimeSpan.Zero);
            return new DateTimeOffset(value);
        }

        /// <summary>
        /// The text, cut to the [MaxLength] or [StringLength] of TEntity's property; as it is when the property
        /// declares no length or the text fits.
        /// </summary>
        public static string TruncateExcessLength<TEntity>(this string value, string propertyName)
        {
            PropertyInfo property = typeof(TEntity).GetProperty(propertyName);
            int? length = property?.GetCustomAttribute<MaxLengthAttribute>()?.Length
                ?? property?.GetCustomAttribute<StringLengthAttribute>()?.MaximumLength;
            return value != null && length > 0 && value.Length > length ? value.Substring(0, length.Value) : value;
        }
    }
}
