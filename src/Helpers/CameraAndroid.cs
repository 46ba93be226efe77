/*
 * Opens either the system camera or a photo picker from the activity in the foreground. Both
 * requests use request code 1, so their results reach that activity with the same code. When no
 * activity is current, nothing is started and no error is raised.
 */
using Android.Content;
using EvdeTo.Helpers.Extensions;
using EvdeTo.Interfaces;
using LocalizedStrings = EvdeTo.LocalizedResources.Strings;

namespace EvdeTo.Helpers
{
    public class CameraAndroid : ICameraInterface
    {
        private const int PhotoRequestCode = 1;

        public void BringUpCamera()
        {
            try
            {
                var intent = new Intent("android.media.action.IMAGE_CAPTURE");
                Platform.CurrentActivity?.StartActivityForResult(intent, PhotoRequestCode);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public void BringUpPhotoGallery()
        {
            try
            {
                var intent = new Intent();
                intent.SetType("image/*");
                intent.SetAction(Intent.ActionGetContent);
                // The chooser lets the user pick among the apps that can return an image, under a
                // localized title.
                Platform.CurrentActivity?.StartActivityForResult(Intent.CreateChooser(intent, LocalizedStrings.SelectPhoto), PhotoRequestCode);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
