/*
 * Carries whether an ended transaction was committed (true) or rolled back (false).
 */
using System;

namespace zenteNix
{
    public class TransactionEndedEventArgs : System.EventArgs
    {
        public bool Committed { get; set; }
    }
}
