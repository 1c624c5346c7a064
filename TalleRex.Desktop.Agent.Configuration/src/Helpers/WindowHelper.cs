/*
 * Finds top-level windows whose title contains a given text. FindWindowsWithText passes a
 * title-matching filter to FindWindows, which walks every window through the EnumWindows callback
 * and keeps the handles the filter accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalleRex.Desktop.Agent.Common;
using TalleRex.Desktop.Agent.Common.User.Services;

namespace TalleRex.Desktop.Agent.Configuration.Helpers
{
    public static class WindowHelper
    {
        private static NLog.ILogger Log => Common.Log.ForType(typeof(WindowHelper));
        
        private static string GetWindowText(IntPtr hWnd)
        {
            var size = WindowsApiService.GetWindowTextLength(hWnd);
            if (size > 0)
            {
                // Capacity is the length plus one to leave room for the terminating null, and
                // GetWindowText then copies at most Capacity characters.
                var builder = new StringBuilder(size + 1);
                WindowsApiService.GetWindowText(hWnd, builder, builder.Capacity);
                return builder.ToString();
            }

            // Untitled windows yield an empty string, which matches only an empty search text.
            return String.Empty;
        }

        private static IEnumerable<IntPtr> FindWindows(WindowsApiService.EnumWindowsProc filter)
        {
            Log.Info("Start looking for windows");
            var windows = new List<IntPtr>();

            // EnumWindows runs the callback synchronously, so the list is complete when it
            // returns.
            WindowsApiService.EnumWindows(delegate (IntPtr wnd, IntPtr param)
            {
                if (filter(wnd, param))
                {
                    // only add the windows that pass the filter
                    windows.Add(wnd);
                }

                // but return true here so that we iterate all windows
                return true;
            }, IntPtr.Zero);

            Log.Info($"Founded {windows.Count} windows");

            return windows;
        }

        public static IList<IntPtr> FindWindowsWithText(string titleText)
        {
            Log.Info($"Start looking for windows with text: {titleText}");
            return FindWindows(delegate (IntPtr wnd, IntPtr param)
            {
                // Ordinal, case-sensitive substring match; an empty titleText matches every
                // window, untitled ones included.
                return GetWindowText(wnd).Contains(titleText);
            }).ToList();
        }
    }
}
