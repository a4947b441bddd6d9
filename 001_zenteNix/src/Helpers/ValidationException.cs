using System;

namespace zenteNix.Helpers
{
    /// <summary>
    /// Stops a save; the one who catches it shows Title, Message and the Cancel button text.
    /// </summary>
    public class ValidationException : Exception
    {
        public ValidationException(string title, string message, string cancel, Exception inner) : base(message, inner)
        {
            Title = title;
            Cancel = cancel;
        }

        public string Title { get; private set; }

        public string Cancel { get; private set; }
    }
}
