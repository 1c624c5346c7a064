/*
 * Turns megabyte counts into display strings for a disk space report: gigabyte figures, a usage
 * percentage and a detail value in MB or GB. Values are divided by 1024, rounded to two decimals
 * and formatted with the current culture. Each method maps zero or negative input to its own fixed
 * text.
 */
using TalleRex.Portal.Code.DataTableData.Helpers;
using System;

namespace TalleRex.Portal.Code.Helpers
{
    public class DiskspaceReportDataTableHelper
    {
        public const string UnlimitedText = "Unlimited";

        public static string GetAllocatedValueInGbText(int allocatedSpaceInMb)
        {
            var result = string.Empty;

            // Zero or less is treated as no limit. For example, 1536 MB gives "1.5".
            if (allocatedSpaceInMb > 0)
            {
                result = Math.Round(Convert.ToDecimal(allocatedSpaceInMb) / 1024, 2).ToString();
            }
            else
            {
                result = UnlimitedText;
            }

            return result;
        }

        public static string GetDiskspaceValueInGbText(int diskspaceInMb)
        {
            var result = string.Empty;

            if (diskspaceInMb > 0)
            {
                result = Math.Round(Convert.ToDecimal(diskspaceInMb) / 1024, 2).ToString();
            }
            else
            {
                result = 0.ToString();
            }

            return result;
        }

        public static string GetDiskspaceUsageInPercText(int allocatedSpaceInMb, int diskspaceInMb)
        {
            var result = "0";

            // If either value is zero or less the result is "0", so an unlimited allocation never
            // shows usage. For 512 MB used of 2048 MB allocated, 512 * 100 / 2048 gives "25".
            // Usage above the allocation is capped at "100".
            if (allocatedSpaceInMb > 0 && diskspaceInMb > 0)
            {
                if (diskspaceInMb <= allocatedSpaceInMb)
                {
                    result = Math.Round((Convert.ToDecimal(diskspaceInMb) * 100) / Convert.ToDecimal(allocatedSpaceInMb), 2).ToString();
                }
                else
                {
                    result = "100";
                }
            }

            return result;
        }

        public static string GetDetailsDiskspaceInText(Int64 diskspaceInMb)
        {
            var result = string.Empty;

            if (diskspaceInMb > 0)
            {
                // Values up to and including 1024 MB stay in MB, so 1024 gives "1024 MB" while
                // 2560 gives "2.5 GB".
                if (diskspaceInMb <= 1024)
                {
                    result = diskspaceInMb.ToString() + " MB";
                }
                else
                {
                    result = Math.Round((Convert.ToDecimal(diskspaceInMb) / 1024), 2).ToString() + " GB";
                }
            }
            else
            {
                result = "0 MB";
            }

            return result;
        }
    }
}
