/*
 * Reads and writes the app's files on Android. Documents go into the app's personal documents
 * folder, addressed through GetLocalFolderFilePathForFile. SaveFileInDownloadsFolder writes into a
 * subfolder of the shared Downloads directory after asking the user for storage permissions. Every
 * public method catches its exceptions, logs them and reports failure as null or false instead of
 * throwing.
 */
using EvdeTo.Helpers.Extensions;
using EvdeTo.Interfaces;

namespace EvdeTo.Helpers
{
    public class AndroidLocalFolder : ILocalFolder
    {
        /// <summary>
        /// Returns a file: URI string for the saved file, or null when the name is empty or any
        /// step fails; the stream is read from its current position to its end.
        /// </summary>
        public async Task<string> SaveFileInLocalFolder(string fileName, Stream fileData)
        {
            try
            {
                var filePath = GetLocalFolderFilePathForFile(fileName);

                if (filePath == null)
                {
                    return null;
                }

                var localFile = new Java.IO.File(filePath);

                // The old file is removed first because FileMode.OpenOrCreate does not truncate,
                // so a shorter new file would otherwise keep the old file's trailing bytes.
                if (localFile.Exists())
                {
                    localFile.Delete();
                }

                await using (var streamToWriteTo = File.Open(filePath, FileMode.OpenOrCreate))
                {
                    await fileData.CopyToAsync(streamToWriteTo).ConfigureAwait(false);
                }

                return ("file:///" + filePath);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        /// <summary>
        /// Writes the whole byte array; returns false when either permission is refused, when the
        /// Downloads folder cannot be resolved, or when writing fails.
        /// </summary>
        public async Task<bool> SaveFileInDownloadsFolder(string fileName, byte[] data)
        {
            try
            {
                var hasPermissions = await CheckAndRequestStoragePermissions();

                if (!hasPermissions)
                {
                    return false;
                }

                var downloadsFolder = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryDownloads);

                if (string.IsNullOrEmpty(downloadsFolder?.AbsolutePath))
                {
                    return false;
                }

                var path = downloadsFolder.AbsolutePath + @"/EvdeTo";
                var createFolder = new Java.IO.File(path);
                // Mkdir's result is ignored, so a folder that already exists is fine; if the
                // folder could not be made, the write below throws and the method returns false.
                createFolder.Mkdir();

                var folder = new Java.IO.File(createFolder, fileName);

                if (folder.Exists())
                {
                    folder.Delete();
                }

                using var os = new Java.IO.FileOutputStream(folder);
                await os.WriteAsync(data);
                os.Flush();
                os.Close();

                return true;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }

        /// <summary>
        /// Only builds the path, creating the documents folder if needed, and does not check
        /// whether the file itself exists; returns null for an empty name or when the folder path
        /// cannot be resolved.
        /// </summary>
        public string GetLocalFolderFilePathForFile(string fileName)
        {
            try
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    return null;
                }

                var path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

                if (string.IsNullOrEmpty(path))
                {
                    return null;
                }

                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                var filePath = Path.Combine(path, fileName);

                return filePath;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }

        public bool DoesMatchingFileExistInLocalFolder(string fileName)
        {
            try
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    return false;
                }

                var filePath = GetLocalFolderFilePathForFile(fileName);

                // A null path from the call above yields false here rather than an exception.
                return File.Exists(filePath);
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }

        /// <summary>
        /// Read permission is checked and, if needed, requested first; write permission is asked
        /// for only once read is granted, and the result is true only when both end up granted.
        /// </summary>
        private static async Task<bool> CheckAndRequestStoragePermissions()
        {
            try
            {
                var status = await Permissions.CheckStatusAsync<Permissions.StorageRead>();

                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.StorageRead>();
                }

                if (status != PermissionStatus.Granted)
                {
                    return false;
                }

                status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();

                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.StorageWrite>();
                }

                return status == PermissionStatus.Granted;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }
    }
}
