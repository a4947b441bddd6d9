/*
 * Holds a sync outcome: notification messages, whether the check list needs refreshing, and a
 * success flag.
 */
using System.Collections.Generic;
using zenteNix.Messages;

namespace zenteNix.Controllers
{
    public class SynchroInfo
    {
        public List<SynchroNotificationMessage> Notifications { get; set; }

        public bool NeedRefreshCheckList { get; set; }

        public bool Success { get; set; }
    }
}
