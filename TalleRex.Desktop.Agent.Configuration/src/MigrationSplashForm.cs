/*
 * A borderless, topmost black window covers the primary screen while a migration runs. It shows a
 * centred message whose trailing dots are animated, and a logo in the bottom-right corner. A
 * WinForms timer rebuilds the label every half second from the shared baseMessage and dotCount
 * fields, and UpdateMessage can replace that text from any thread by marshalling onto the UI
 * thread. ShowFailureWithExitButton shows a message, waits five seconds, stops the animation, puts
 * up a fixed failure text and adds a button that sets _allowClose and calls ForceClose. Until
 * _allowClose is set, user-initiated closes are cancelled and Alt+F4, Ctrl+F4 and Esc are
 * swallowed.
 */
using TalleRex.Desktop.Agent.Configuration.Properties;
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TalleRex.Desktop.Agent.Configuration
{
    public class MigrationSplashForm : Form
    {
        private readonly Label lblMessage;
        private readonly PictureBox logoPicture;
        private readonly System.Windows.Forms.Timer dotsTimer;
        /// <summary>
        /// Holds 0 to 3, the number of dots appended on each tick; UpdateMessage resets it to 0.
        /// </summary>
        private int dotCount;
        private string baseMessage = "Please wait while migration is in progress";

        /// <summary>
        /// OnFormClosing reads this flag, and only the exit button's click handler sets it.
        /// </summary>
        private bool _allowClose;
        /// <summary>
        /// Stays null unless ShowFailureWithExitButton has run.
        /// </summary>
        private Button btnExitMigration;

        public MigrationSplashForm()
        {
            // Ensure updates aren't shown until layout is done
            this.SuspendLayout();

            // ===== Form settings =====
            this.FormBorderStyle = FormBorderStyle.None;
            this.WindowState = FormWindowState.Normal;
            this.TopMost = true;
            this.ShowInTaskbar = false;
            this.BackColor = Color.Black;
            this.StartPosition = FormStartPosition.Manual;
            // All later layout is computed from these bounds, so only the primary screen is
            // covered.
            this.Bounds = Screen.PrimaryScreen.Bounds;
            this.DoubleBuffered = true;
            this.Name = "MigrationSplashForm";
            this.Text = "Migration in progress";

            // ===== Main message label =====
            lblMessage = new Label
            {
                Text = baseMessage + "...",
                ForeColor = Color.White,
                BackColor = Color.Black,
                Font = new Font("Segoe UI", 24, FontStyle.Regular),
                AutoSize = false,
                TextAlign = ContentAlignment.MiddleCenter,
                Dock = DockStyle.None
            };

            // Center that section
            lblMessage.Size = new Size(this.Bounds.Width, 80);
            // For a 1920x1080 screen the label is 1920 wide with its top at 540 - 40 = 500, so its
            // 80-pixel height straddles the vertical centre.
            lblMessage.Location = new Point(0, (this.Bounds.Height / 2) - 40);
            this.Controls.Add(lblMessage);

            // ===== Logo at bottom right =====
            logoPicture = new PictureBox
            {
                BackColor = Color.Black,
                SizeMode = PictureBoxSizeMode.Zoom
            };

            // Every path through this try gives the logo a size, which the positioning below
            // needs.
            try
            {
                Bitmap logo = Properties.Resources.SyteraLogo;
                if (logo != null)
                {
                    logoPicture.Image = logo;

                    // Scale logo nicely
                    int logoHeight = 120;
                    // Converting to double before dividing keeps the aspect ratio: a 400x200 image
                    // gives 400 / 200 * 120 = 240, so the logo is 240x120.
                    int logoWidth = (int)((double)logo.Width / logo.Height * logoHeight);
                    logoPicture.Size = new Size(logoWidth, logoHeight);
                }
                else
                {
                    // Fallback size if image not found
                    logoPicture.Size = new Size(120, 120);
                }
            }
            catch
            {
                // If something goes wrong with resources, fail quietly
                logoPicture.Size = new Size(120, 120);
            }

            // Position at bottom right, 40px padding
            logoPicture.Location = new Point(
                this.Bounds.Width - logoPicture.Width - 40,
                this.Bounds.Height - logoPicture.Height - 40
            );

            // With a 240x120 logo on 1920x1080, the 40-pixel padding places it at (1640, 920).
            this.Controls.Add(logoPicture);

            // ===== Dot Animation Timer =====
            dotsTimer = new System.Windows.Forms.Timer
            {
                Interval = 500
            };
            // A WinForms timer raises Tick on the UI thread, so the handler can set lblMessage
            // directly.
            dotsTimer.Tick += DotsTimer_Tick;
            dotsTimer.Start();

            // Now that layout is complete, allow painting
            this.ResumeLayout(false);
        }

        // ===== Dot Animation Handler =====
        private void DotsTimer_Tick(object sender, EventArgs e)
        {
            // The constructor shows three dots, and the first tick drops to one, then the count
            // runs 2, 3, 0, 1 and so on.
            dotCount = (dotCount + 1) % 4; // Cycle from 0 -> 3
            lblMessage.Text = baseMessage + new string('.', dotCount);
        }

        // ===== Allows dynamic updates from main thread =====
        public void UpdateMessage(string newMessage)
        {
            // Invoke blocks the calling thread until the UI thread has applied the new text.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<string>(UpdateMessage), new object[] { newMessage });
                return;
            }

            baseMessage = newMessage;
            // After the immediate three dots, the next tick starts the cycle again at one dot.
            dotCount = 0;
            lblMessage.Text = baseMessage + "...";
        }

        public async void ShowFailureWithExitButton(string initialMessage)
        {
            // Because the method is async void, a marshalled Invoke returns to the caller at the
            // first await, not after the five-second wait.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<string>(ShowFailureWithExitButton), new object[] { initialMessage });
                return;
            }

            // 1) Show the initial failure message
            UpdateMessage(initialMessage);

            // 2) Wait 5 seconds before showing the permanent failure message
            await Task.Delay(5000);

            // 3) Stop animation & update permanent failure message
            dotsTimer?.Stop();
            // The await resumes on the UI thread, so controls can be changed here, and the timer
            // was stopped just before so it cannot overwrite this text.
            lblMessage.Text = "Your Migration to Entra ID has failed\nplease contact Support for help.";
            lblMessage.Font = new Font("Segoe UI", 20f, FontStyle.Regular);
            lblMessage.Size = new Size(this.Bounds.Width, 120);
            // On a 1080-high screen the label spans 440 to 560, so the button below sits at y =
            // 580.
            lblMessage.Location = new Point(0, (this.Bounds.Height / 2) - 100);

            // 4) Add "Exit" button
            btnExitMigration = new Button
            {
                Text = "Exit Migration",
                ForeColor = Color.White,
                BackColor = Color.FromArgb(230, 126, 34),
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                Size = new Size(240, 50),
                Cursor = Cursors.Hand
            };
            btnExitMigration.FlatAppearance.BorderSize = 0;
            // The button is centred horizontally: (1920 - 240) / 2 = 840.
            btnExitMigration.Location = new Point(
                (Bounds.Width - btnExitMigration.Width) / 2,
                lblMessage.Bottom + 20
            );

            // This is the button’s click event
            btnExitMigration.Click += (s, e) =>
            {
                // allow closing now
                _allowClose = true;
                ForceClose();
            };

            this.Controls.Add(btnExitMigration);
            // This keeps the button drawn above the label if the two overlap.
            btnExitMigration.BringToFront();
        }

        // Block Alt+F4, Ctrl+F4 and Esc in this form
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // keyData carries the key plus its modifier flags, so exact equality matches only
            // these combinations, and returning true marks the key as handled.
            if (keyData == (Keys.F4 | Keys.Alt)) return true;   // Alt+F4
            if (keyData == (Keys.F4 | Keys.Control)) return true; // Ctrl+F4
            if (keyData == Keys.Escape) return true;            // Esc
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // If the user is trying to close AND we haven't allowed closing, block it
            if (e.CloseReason == CloseReason.UserClosing && !_allowClose)
            {
                // Only UserClosing is blocked; other close reasons fall through to the base
                // handler.
                e.Cancel = true;
                return;
            }
            base.OnFormClosing(e);
        }


        public void ForceClose()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(ForceClose));
                return;
            }

            // Stop timer and close the form
            dotsTimer?.Stop();
            dotsTimer?.Dispose();

            this.FormClosing -= null; 
            // Close runs OnFormClosing, and the exit button sets _allowClose first, so its close
            // is not cancelled.
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                dotsTimer?.Stop();
                dotsTimer?.Dispose();

                lblMessage?.Dispose();
                // The image is disposed before its PictureBox, which does not dispose the image
                // itself.
                logoPicture?.Image?.Dispose(); // Dispose resource image
                logoPicture?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
