/*
 * Opens a file with a native viewer when a file of that name is stored in the app's local
 * documents folder, and otherwise opens the given address in the system browser.
 */
using EvdeTo.Helpers.Extensions;
using EvdeTo.Interfaces;

namespace EvdeTo.Helpers
{
    // Implements the  OpenFileInNativeApplication->OpenFileInNativeApplication(string) method 
    public class OpenFileInNativeApplicationAndroidImplementation : IOpenFileInNativeApplication
    {
        public async Task<bool> OpenFileInNativeApplication(string fileUri)
        {
            try
            {
                var localFolder = new AndroidLocalFolder();
                var fileName = CommonHelper.GetFileNameFromPath(fileUri);

                // Matching is by file name only, so a local file with the same name is opened even
                // when the given URI points somewhere else.
                if (localFolder.DoesMatchingFileExistInLocalFolder(fileName))
                {
                    fileUri = localFolder.GetLocalFolderFilePathForFile(fileName);
                    var shouldUseInternalHandling = await Launcher.CanOpenAsync(fileUri);

                    if (shouldUseInternalHandling)
                    {
                        await Launcher.OpenAsync(new OpenFileRequest() { File = new ReadOnlyFile(fileUri) });
                        return true;
                    }
                }
                else
                {
                    await Browser.OpenAsync(new Uri(fileUri), BrowserLaunchMode.SystemPreferred);
                    return true;
                }

                // Reached only when the local file exists but no app can open it; nothing is
                // launched then.
                return false;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }
    }
}
