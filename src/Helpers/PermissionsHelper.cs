/*
 * Checks the camera permission and asks the user only when it is not already granted. Returns true
 * only when the final status is Granted; errors are logged and yield false.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using EvdeTo.Helpers.Extensions;

namespace EvdeTo.Helpers
{
    public static class PermissionsHelper
    {
        public static async Task<bool> RequestCameraPermission()
        {
            try
            {
                var status = await Permissions.CheckStatusAsync<Permissions.Camera>();

                if (status != PermissionStatus.Granted)
                    status = await Permissions.RequestAsync<Permissions.Camera>();

                if (status == PermissionStatus.Granted)
                    return true;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
            return false;
        }
    }
}
