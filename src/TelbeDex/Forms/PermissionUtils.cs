using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace TelbeDex.Forms
{
    public static class PermissionUtils
    {
        /// <summary>
        /// Asks the user for the permission only when it is not granted yet, and returns the
        /// status that results.
        /// </summary>
        public static async Task<PermissionStatus> CheckPermissions(Permission permission)
        {
            PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            if (status == PermissionStatus.Granted)
            {
                return status;
            }
            var results = await CrossPermissions.Current.RequestPermissionsAsync(permission);
            return results.TryGetValue(permission, out status) ? status : PermissionStatus.Unknown;
        }
    }
}
