// Stands in for Xamarin.Essentials' Permissions (the camera permission the app asks for): statuses kept per
// permission, and a request answered by the device stand-in.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }

        /// <summary>
        /// The status of each permission; one not listed is Granted. The device stand-in may change these.
        /// </summary>
        public static Dictionary<Type, PermissionStatus> Statuses { get; } = new Dictionary<Type, PermissionStatus>();

        /// <summary>
        /// Asks the user for a permission that is not granted and gives the answer; the device stand-in sets it.
        /// Without it a request leaves the status as it is.
        /// </summary>
        public static Func<Type, Task<PermissionStatus>> Requested { get; set; }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return Task.FromResult(GetStatus(typeof(TPermission)));
        }

        /// <summary>
        /// True after the user has refused the permission once.
        /// </summary>
        public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission, new()
        {
            return GetStatus(typeof(TPermission)) == PermissionStatus.Denied;
        }

        public static async Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            PermissionStatus _Status = GetStatus(typeof(TPermission));
            if (_Status != PermissionStatus.Granted && Requested != null)
            {
                _Status = await Requested(typeof(TPermission));
                Statuses[typeof(TPermission)] = _Status;
            }
            return _Status;
        }

        private static PermissionStatus GetStatus(Type permission)
        {
            return Statuses.TryGetValue(permission, out PermissionStatus _Status) ? _Status : PermissionStatus.Granted;
        }
    }
}
