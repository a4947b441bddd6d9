// Stands in for Plugin.Toasts (Toasts.Forms.Plugin): the notificator the app resolves and the 3-argument Notify it calls;
// each toast is handed to the device stand-in through the Showing event.
using System;
using System.Threading.Tasks;

namespace Plugin.Toasts
{
    public enum ToastNotificationType
    {
        Info,
        Error
    }

    public interface IToastNotificator
    {
        Task<bool> Notify(ToastNotificationType type, string description, TimeSpan duration);
    }

    public class ToastNotification : IToastNotificator
    {
        /// <summary>
        /// Raised for each toast; the device stand-in shows it on its screen.
        /// </summary>
        public static event Action<ToastNotificationType, string, TimeSpan> Showing;

        /// <summary>
        /// True when a screen took the toast.
        /// </summary>
        public Task<bool> Notify(ToastNotificationType type, string description, TimeSpan duration)
        {
            Action<ToastNotificationType, string, TimeSpan> _Showing = Showing;
            _Showing?.Invoke(type, description, duration);
            return Task.FromResult(_Showing != null);
        }
    }
}
