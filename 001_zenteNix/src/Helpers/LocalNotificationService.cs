/*
 * Passes showing and cancelling of device notifications to the platform's
 * IDS_LocalNotificationService, looked up through PlatformServices on every call.
 */
using System.Collections.Generic;
using solbeRel.DependencyServices;

namespace zenteNix.Helpers
{
    /// <summary>
    /// Device notifications (through IDS_LocalNotificationService), identified by the check id.
    /// </summary>
    public static class LocalNotificationService
    {
        public static void Show(string title, string body, int id, Dictionary<string, string> data)
        {
            // The id given here is the one Cancel takes to remove this notification; data is
            // handed on as is.
            PlatformServices.Get<IDS_LocalNotificationService>().Show(title, body, id, data);
        }

        public static void Cancel(int id)
        {
            PlatformServices.Get<IDS_LocalNotificationService>().Cancel(id);
        }

        public static void CancelAll()
        {
            PlatformServices.Get<IDS_LocalNotificationService>().CancelAll();
        }
    }
}
