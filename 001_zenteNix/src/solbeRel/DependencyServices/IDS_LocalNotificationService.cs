using System.Collections.Generic;

namespace solbeRel.DependencyServices
{
    public interface IDS_LocalNotificationService
    {
        /// <summary>
        /// Tapping the notification starts the app with data as the extras of its intent.
        /// </summary>
        void Show(string title, string body, int id, Dictionary<string, string> data);
        void Cancel(int id);
        void CancelAll();
    }
}
