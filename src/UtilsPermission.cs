/*
 * Checks a runtime permission and asks for it if needed, returning the final status. On iOS a
 * denied permission is not requested again. Instead, the user is offered a jump to the app
 * settings. On other platforms, and for any status other than Granted, it requests the permission.
 * If the request is refused, it shows an alert that can open settings.
 */
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TALBEZO
{
    public class UtilsPermission
    {
        public static async Task<PermissionStatus> CheckPermissions(Permission permission)
        {
            var permissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);

            bool denied = false;

            if (permissionStatus == PermissionStatus.Denied)
            {
                // On iOS a denied permission can't be re-requested in-app, so only the settings
                // route is offered and the Denied status is returned unchanged.
                if (Device.RuntimePlatform == "iOS")
                {
                    var settingsAlert = Application.Current?.MainPage?.DisplayAlert($"{permission} Permission", $"To use this feature, the {permission} permission is required. Please go into Settings and turn on {permission} for the app.", "Settings", "Maybe Later");
                    // A null result means there is no current Application or MainPage to show the
                    // alert on, so the status is returned without any prompt.
                    if (settingsAlert == null)
                        return permissionStatus;

                    // The alert resolves true only when the "Settings" button is chosen.
                    if (await settingsAlert)
                        CrossPermissions.Current.OpenAppSettings();
                    return permissionStatus;
                }

                denied = true;
            }

            // Covers Denied on non-iOS platforms and also states such as Unknown, which still
            // trigger a request.
            if (denied || permissionStatus != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { permission });

                //Best practice to always check that the key exists
                if (!results.ContainsKey(permission))
                    return permissionStatus;

                permissionStatus = results[permission];

                if (results[permission] != PermissionStatus.Granted)
                {
                    permissionStatus = results[permission];

                    var requiredAlert = Application.Current?.MainPage?.DisplayAlert($"{permission} Permission", $"To use this feature, the {permission} permission is required.", "Settings", "Maybe Later");
                    if (requiredAlert == null)
                        return permissionStatus;

                    if (await requiredAlert)
                        CrossPermissions.Current.OpenAppSettings();
                    return permissionStatus;
                }
            }

            // Reached when the permission was Granted at the first check, or when the request
            // granted it.
            return permissionStatus;
        }
    }
}
