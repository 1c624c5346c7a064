/*
 * Carries a label and, when disposed, passes itself to the callback given at construction, so a
 * using block can end it.
 */
using System;

namespace TalleRex.Desktop.Agent.Configuration
{
    public class Spinner : IDisposable
    {
        private readonly Action<Spinner> _dispose;

        public Spinner(string text, Action<Spinner> dispose)
        {
            Text = text;
            _dispose = dispose;
        }

        public string Text { get; }

        public void Dispose()
        {
            // A null callback throws here, and each call to Dispose invokes it again.
            _dispose(this);
        }
    }
}
