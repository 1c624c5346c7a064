using System.Drawing;
using Microsoft.Win32;

namespace TalleRex.Desktop.Agent.Configuration.Theme
{
    /// <summary>
    /// The colours of the configuration program: dark when the user's Windows app theme is dark
    /// (AppsUseLightTheme = 0 in the user's personalization key), the system colours otherwise.
    /// </summary>
    internal static class ThemeColors
    {
        private const string PersonalizeKey = @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";

        internal static bool IsDarkMode
        {
            get
            {
                try
                {
                    using (var key = Registry.CurrentUser.OpenSubKey(PersonalizeKey))
                    {
                        return key?.GetValue("AppsUseLightTheme") is int light && light == 0;
                    }
                }
                catch
                {
                    return false;
                }
            }
        }

        internal static Color FormBackground => IsDarkMode ? Color.FromArgb(32, 32, 32) : SystemColors.Control;

        internal static Color FormForeground => IsDarkMode ? Color.White : SystemColors.ControlText;

        internal static Color GroupBoxTitle => IsDarkMode ? Color.FromArgb(220, 220, 220) : SystemColors.ControlText;
    }
}
