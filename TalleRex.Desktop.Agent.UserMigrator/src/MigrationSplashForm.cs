/*
 * Shows a borderless, topmost black window covering the primary screen while a migration runs on
 * another thread. The window holds a centred message whose trailing dots are animated by a timer,
 * and a logo in the bottom-right corner. Other threads drive it through UpdateMessage,
 * ShowFailureWithExitButton and ForceClose, and each of these re-invokes itself on the form's UI
 * thread before touching controls. User attempts to close the window are cancelled, and Alt+F4,
 * Ctrl+F4 and Escape are swallowed, until the failure screen's Exit Migration button sets the
 * close flag. ForceClose ends the whole UI thread's message loop rather than closing only the
 * form.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace TalleRex.Desktop.Agent.UserMigrator
{
    public class MigrationSplashForm : Form
    {
        private readonly Label lblMessage;
        private readonly PictureBox logoPicture;
        private readonly Timer dotsTimer;
        private int dotCount;
        /// <summary>
        /// Text the timer appends dots to; UpdateMessage overwrites it and also stops the timer, so
        /// a replaced message is shown without animation.
        /// </summary>
        private string BaseMessage = "Please wait while your data is migrated";
        /// <summary>
        /// Set only by the Exit Migration button; while false, OnFormClosing cancels every close
        /// with reason UserClosing.
        /// </summary>
        private bool _allowClose;
        private Button btnExitMigration;

        public MigrationSplashForm() {
            SuspendLayout();

            // Borderless, full-screen
            FormBorderStyle = FormBorderStyle.None;
            // Left at Normal because the size comes from assigning the primary screen's Bounds
            // with a manual start position, and the control layout below is computed from those
            // same Bounds.
            WindowState = FormWindowState.Normal;
            TopMost = true;
            ShowInTaskbar = false;
            BackColor = Color.Black;

            StartPosition = FormStartPosition.Manual;
            Bounds = Screen.PrimaryScreen.Bounds;

            DoubleBuffered = true;
            Name = "MigrationSplashForm";
            Text = "Migration in progress";

            // Center message label
            lblMessage = new Label {
                Text = $"{BaseMessage}...",
                ForeColor = Color.White,
                BackColor = Color.Black,
                Font = new Font("Segoe UI", 24, FontStyle.Regular),
                AutoSize = false,
                TextAlign = ContentAlignment.MiddleCenter,
                Dock = DockStyle.None
            };

            // Full-width 80-pixel band whose top sits 40 pixels above the vertical midpoint, so it
            // is centred: on a 1080-pixel-high screen it spans y 500 to 580.
            lblMessage.Size = new Size(Bounds.Width, 80);
            lblMessage.Location = new Point(0, (Bounds.Height / 2) - 40);

            Controls.Add(lblMessage);

            // Bottom-right logo
            logoPicture = new PictureBox {
                BackColor = Color.Black,
                SizeMode = PictureBoxSizeMode.Zoom
            };

            // Any failure while loading or measuring the logo falls back to an empty 120x120 box,
            // so the constructor never fails because of the image.
            try {
                var logoImage = LoadEmbeddedLogo();
                if (logoImage != null) {
                    logoPicture.Image = logoImage;

                    int targetHeight = 120;
                    // Keeps the image's aspect ratio at a fixed 120-pixel height; a 300x100 image
                    // gives 3.0 * 120 = 360, so the box is 360x120.
                    int targetWidth = (int)((double)logoImage.Width / logoImage.Height * targetHeight);

                    logoPicture.Size = new Size(targetWidth, targetHeight);
                }
                else {
                    logoPicture.Size = new Size(120, 120);
                }
            }
            catch {
                logoPicture.Size = new Size(120, 120);
            }

            // Uses the final logo size to keep a 40-pixel margin from the right and bottom edges,
            // so this must come after the sizing above.
            logoPicture.Location = new Point(
                Bounds.Width - logoPicture.Width - 40,
                Bounds.Height - logoPicture.Height - 40
            );

            Controls.Add(logoPicture);

            // Animated dots
            dotsTimer = new Timer { Interval = 500 };
            // A Windows Forms timer raises Tick on the thread that owns the form, so the handler
            // can update the label without Invoke.
            dotsTimer.Tick += DotsTimer_Tick;
            dotsTimer.Start();

            ResumeLayout(false);
        }

       
        private void DotsTimer_Tick(object sender, EventArgs e) {
            // Cycles 0, 1, 2, 3, 0, so the label shows zero to three dots, changing every 500 ms.
            dotCount = (dotCount + 1) % 4;

            var dots = new string('.', dotCount);
            lblMessage.Text = $"{BaseMessage}{dots}";
        }
       

        /// <summary>
        /// Tries the embedded resource first, then a PNG beside the executable, and returns null
        /// when both fail; every exception is swallowed.
        /// </summary>
        private static Image LoadEmbeddedLogo() {
            try {
                var assembly = Assembly.GetExecutingAssembly();
                string resourceName = "TalleRex.Desktop.Agent.UserMigrator.Resources.sytera-logo.png";
                using (var stream = assembly.GetManifestResourceStream(resourceName)) {
                    // The decoded image is copied into a new Bitmap because an Image read with
                    // FromStream depends on its stream, which the using block disposes.
                    if (stream != null)
                        using (var source = Image.FromStream(stream))
                            return new Bitmap(source);
                }
            }
            catch {
                // fall through to file fallback
            }

            try {
                string logoFilePath = Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    "sytera-logo.png"
                );
                // Image.FromFile keeps the file open for the image's lifetime; Dispose releases it
                // through logoPicture.Image.
                if (File.Exists(logoFilePath))
                    return Image.FromFile(logoFilePath);
            }
            catch {
                // failed
            }

            return null;
        }

        /// <summary>
        /// Once on the UI thread, resets the dot count and shows the new text without dots, then
        /// stops the animation.
        /// </summary>
        public void UpdateMessage(string newMessage) {
            if (InvokeRequired) {
                Invoke(new Action<string>(UpdateMessage), newMessage);
                return;
            }

            BaseMessage = newMessage;
            dotCount = 0;
            lblMessage.Text = BaseMessage;
            dotsTimer?.Stop();
        }

        /// <summary>
        /// Shows a failure message on the splash form with an Exit Migration button
        /// that can be clicked to dismiss and signal the waiting thread.
        /// </summary>
        public async void ShowFailureWithExitButton(string initialMessage) {
            // Invoke returns once this async method reaches its first await, so a caller on
            // another thread is not held for the five-second delay.
            if (InvokeRequired) {
                Invoke(new Action<string>(ShowFailureWithExitButton), initialMessage);
                return;
            }

            // Show the initial message for 5 seconds
            UpdateMessage(initialMessage);
            // The continuation resumes on the UI thread through the Windows Forms synchronization
            // context, so the control changes below need no Invoke.
            await System.Threading.Tasks.Task.Delay(5000);

            // Stop dots timer permanently — we're showing a custom message now
            dotsTimer?.Stop();

            // Replace the label with the failure message, make it larger
            lblMessage.Text = "Your Migration to Entra ID has failed\nplease contact Support for help.";
            lblMessage.Font = new Font("Segoe UI", 20, FontStyle.Regular);
            lblMessage.Size = new Size(Bounds.Width, 120);
            // A taller 120-pixel band whose top is 100 pixels above the midpoint, leaving room for
            // the button placed 20 pixels under its bottom.
            lblMessage.Location = new Point(0, (Bounds.Height / 2) - 100);

            // Orange Exit Migration button below the message
            btnExitMigration = new Button {
                Text = "Exit Migration",
                ForeColor = Color.White,
                BackColor = Color.FromArgb(230, 126, 34),
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 14, FontStyle.Bold),
                Size = new Size(240, 50),
                Cursor = Cursors.Hand,
            };
            btnExitMigration.FlatAppearance.BorderSize = 0;
            btnExitMigration.Location = new Point(
                (Bounds.Width - btnExitMigration.Width) / 2,
                lblMessage.Bottom + 20
            );
            // The flag is set before ForceClose so that OnFormClosing no longer cancels the close
            // as the message loop ends.
            btnExitMigration.Click += (s, e) => {
                _allowClose = true;
                ForceClose();
            };
            Controls.Add(btnExitMigration);
            btnExitMigration.BringToFront();
        }

        /// <summary>
        /// Block ALT+F4, Ctrl+F4 and Escape so the failure screen can't be easily bypassed.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            // Returning true marks the key as handled, so the form never sees it.
            if (keyData == (Keys.F4 | Keys.Alt))
                return true;
            if (keyData == (Keys.F4 | Keys.Control))
                return true;
            if (keyData == Keys.Escape)
                return true;
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Prevent the user from closing the form.
        /// Only allows a user close once _allowClose is set (by the Exit Migration button).
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e) {
            // Only user-initiated closes are blocked; other close reasons go through to the base
            // handler.
            if (e.CloseReason == CloseReason.UserClosing && !_allowClose) {
                e.Cancel = true;
                return;
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Callable from any thread; after stopping and disposing the timer it ends the UI thread's
        /// message loop, which makes Application.Run in Program's splash thread return.
        /// </summary>
        public void ForceClose() {
            if (InvokeRequired) {
                Invoke(new Action(ForceClose));
                return;
            }
            dotsTimer?.Stop();
            dotsTimer?.Dispose();
            FormClosing -= null;
            Application.ExitThread();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                dotsTimer?.Stop();
                dotsTimer?.Dispose();
                lblMessage?.Dispose();
                // The logo image was created by this form, so it is disposed along with the
                // controls.
                logoPicture?.Image?.Dispose();
                logoPicture?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
