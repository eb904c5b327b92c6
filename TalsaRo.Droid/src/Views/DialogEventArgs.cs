/*
 * Carries the ids and entered code from the one-time-code dialog to its subscribers.
 */
using System;

namespace TalsaRo.Droid.Views
{
    public class DialogEventArgs : EventArgs
    {
        public string IdamId { get; set; }
        public string OtpReferenceId { get; set; }
        public string Otp { get; set; }
    }
}
