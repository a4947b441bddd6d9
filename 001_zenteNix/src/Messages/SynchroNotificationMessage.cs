using System;

namespace zenteNix.Messages
{
    /// <summary>
    /// Notification to show once a synchronisation has ended (new or deleted check).
    /// </summary>
    public class SynchroNotificationMessage
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public Guid GUID { get; set; }

        public int CheckID { get; set; }
    }
}
