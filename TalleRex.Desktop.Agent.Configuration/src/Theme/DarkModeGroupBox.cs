using System.Drawing;
using System.Windows.Forms;

namespace TalleRex.Desktop.Agent.Configuration.Theme
{
    /// <summary>
    /// GroupBox that draws its own dark title text in dark mode.
    /// </summary>
    internal class DarkModeGroupBox : GroupBox
    {
        /// <summary>
        /// In dark mode the base painting is skipped entirely, so no border frame is drawn, only
        /// the background and title.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (!ThemeColors.IsDarkMode)
            {
                base.OnPaint(e);
                return;
            }

            var g = e.Graphics;

            // Dark background for the whole group box
            using (var bgBrush = new SolidBrush(ThemeColors.FormBackground))
            {
                g.FillRectangle(bgBrush, 0, 0, Width, Height);
            }

            // Draw the title text manually
            TextRenderer.DrawText(g, Text, Font,
                new Point(8, 0), // Small left padding
                ThemeColors.GroupBoxTitle);
        }
    }
}
