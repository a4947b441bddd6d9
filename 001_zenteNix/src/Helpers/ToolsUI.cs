/*
 * Helpers that move work onto the UI thread and show short translated toasts there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Toasts;
using solbeRel;
using solbeRel.DependencyServices;
using Xamarin.Forms;

namespace zenteNix.Helpers
{
    /// <summary>
    /// Work on the UI (main) thread. Called on the UI thread, the action runs at once.
    /// </summary>
    public static class ToolsUI
    {
        /// <summary>
        /// Scheduler for tasks and continuations that must run on the UI thread; each queued task
        /// is posted to it.
        /// </summary>
        public static TaskScheduler UIContext { get; } = new UIThreadScheduler();

        public static void RunOnUiThread(Action action)
        {
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(action);
            }
            else
            {
                action();
            }
        }

        public static Task RunOnUiThreadAsync(Action action)
        {
            return Device.InvokeOnMainThreadAsync(action);
        }

        public static Task RunOnUiThreadAsync(Func<Task> action)
        {
            return Device.InvokeOnMainThreadAsync(action);
        }

        /// <summary>
        /// Takes a text or a text key (IS_…).
        /// </summary>
        public static void ShowToast(string messageOrKey)
        {
            // The text is translated on the calling thread; only the toast itself goes to the UI
            // thread, shown for 4 seconds.
            string message = Translator.Instance[messageOrKey];
            RunOnUiThread(() => PlatformServices.Get<IToastNotificator>().Notify(ToastNotificationType.Info, message, TimeSpan.FromSeconds(4.0)));
        }

        private class UIThreadScheduler : TaskScheduler
        {
            protected override void QueueTask(Task task)
            {
                Device.BeginInvokeOnMainThread(() => TryExecuteTask(task));
            }

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                // Inline execution is allowed only for a task not yet queued, and only when
                // already on the UI thread; otherwise the task waits for its posted run.
                return !taskWasPreviouslyQueued && !Device.IsInvokeRequired && TryExecuteTask(task);
            }

            protected override IEnumerable<Task> GetScheduledTasks()
            {
                // Queued tasks sit with the platform's main-thread dispatcher, not in a list here,
                // so there are none to report.
                return Enumerable.Empty<Task>();
            }
        }
    }
}
