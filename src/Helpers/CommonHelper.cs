using EvdeTo.Helpers.Extensions;
using EvdeTo.Interfaces;
using EvdeTo.ViewModel.Event.AttendanceCertificates;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace EvdeTo.Helpers
{
    public static class CommonHelper
    {
        public const string DefaultPlaceholderImage = "placeholder.png";
        public const int MaxLengthForNotes = 2000;
        /// <summary>
        /// Number of rows requested per page when a list loads more items on scroll.
        /// </summary>
        public const int InfiniteScrollingRowsPerPage = 100;
        /// <summary>
        /// The URI that each file in the local folder was fetched from, by file name.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> FetchedFileUris = new();

        /// <summary>
        /// Get the filename portion from a full file path.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>The filename for the specified path. Returns null if the path is null or empty, or if there is any other error.</returns>
        public static string GetFileNameFromPath(string path)
        {
            try
            {
                // Path.GetFileName also accepts URIs, because it returns whatever follows the last
                // separator, query string included.
                return string.IsNullOrEmpty(path) ? null : Path.GetFileName(path);
            }
            catch (Exception exception)
            {
                exception.LogException();
                return null;
            }
        }

        public static async Task<bool> OpenFileInPdfViewerOrNativeApplication(DocumentModel documentModel)
        {
            try
            {
                // The file is fetched into the local folder before either branch runs, so a failed
                // download returns false even for PDFs.
                string localPdfFilePath = await FetchFileAsync(documentModel.DocumentUri, documentModel.FileName);
                if (string.IsNullOrEmpty(localPdfFilePath))
                    return false;

                // The PDF check uses the extension of the remote URI, not of the cached file name.
                // Any extension containing "pdf" goes to the in-app viewer, which is given the
                // model and not the local path.
                if (Path.GetExtension(documentModel.DocumentUri).ToLower().Contains("pdf"))
                {
                    NavigationService.GoToViewPdfPage(documentModel);
                    return true;
                }

                // Non-PDF files are handed to the platform's native handler, using the locally
                // cached path rather than the remote URI.
                return await DependencyService.Get<IOpenFileInNativeApplication>().OpenFileInNativeApplication(localPdfFilePath);
            }
            catch (Exception exception)
            {
                exception.LogException();
                return false;
            }
        }

        public static async Task<string> FetchPdfFileFromBytesAsync(byte[] fileBytes, string fileName)
        {
            try
            {
                // The stream wraps the caller's array. A null array throws here, which is logged
                // and turns into a null result.
                Stream stream = new MemoryStream(fileBytes);
                return await DependencyService.Get<ILocalFolder>().SaveFileInLocalFolder(fileName, stream);
            }
            catch (Exception exception)
            {
                exception.LogException();
                return null;
            }
        }

        public static async Task<string> FetchFileAsync(string uri, string fileName, bool includeFileUriPrefix = true)
        {
            try
            {
                if (string.IsNullOrEmpty(uri)) return null;

                // If no file name is given, it falls back to the last segment of the URI, which
                // names the cached file.
                if (string.IsNullOrEmpty(fileName))
                    fileName = GetFileNameFromPath(uri);

                if (string.IsNullOrEmpty(fileName)) return null;

                ILocalFolder fileService = DependencyService.Get<ILocalFolder>();
                // A cached file is used only for the URI it was fetched from, so a different URI
                // under the same file name is downloaded again.
                if (FetchedFileUris.TryGetValue(fileName, out string cachedUri) && cachedUri == uri && fileService.DoesMatchingFileExistInLocalFolder(fileName))
                {
                    return includeFileUriPrefix ? fileService.GetLocalFolderFilePathForFile(fileName) : StripFileUriPrefix(fileService.GetLocalFolderFilePathForFile(fileName));
                }

                using HttpClient httpClient = new HttpClient();
                // The response stream is passed straight to the local folder service, so the file
                // is written while it downloads. Errors from the request or the save are logged
                // and return null.
                Stream fileStream = await httpClient.GetStreamAsync(uri).ConfigureAwait(false);
                string filePath = await fileService.SaveFileInLocalFolder(fileName, fileStream);
                FetchedFileUris[fileName] = uri;
                return includeFileUriPrefix ? filePath : StripFileUriPrefix(filePath);
            }
            catch (Exception exception)
            {
                exception.LogException();
                return null;
            }
        }

        public static async Task<bool> DownloadDocument(DocumentModel documentModel)
        {
            try
            {
                if (string.IsNullOrEmpty(documentModel?.DocumentUri)) return false;

                string documentName = string.IsNullOrEmpty(documentModel.FileName)
                    ? GetFileNameFromPath(documentModel.DocumentUri)
                    : documentModel.FileName;

                if (string.IsNullOrEmpty(documentName)) return false;

                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    // Since iOS 13 no longer allows saving PDF files locally
                    // (see https://developer.apple.com/forums/thread/128520)
                    // we have no choice but to just download the file in the App's Documents folder
                    // So instead of trying to save in downloads folder, we'll open the file as we do for pdf files

                    string localDocumentFilePath = await FetchFileAsync(documentModel.DocumentUri, documentModel.FileName);
                    if (string.IsNullOrEmpty(localDocumentFilePath))
                        return false;

                    return await DependencyService.Get<IOpenFileInNativeApplication>().OpenFileInNativeApplication(localDocumentFilePath);
                }

                using HttpClient httpClient = new HttpClient();
                // On other platforms the whole document is read into memory and saved to
                // Downloads, bypassing the local cache.
                byte[] imageBytes = await httpClient.GetByteArrayAsync(documentModel.DocumentUri);
                return await DependencyService.Get<ILocalFolder>().SaveFileInDownloadsFolder(documentName, imageBytes);
            }
            catch (Exception exception)
            {
                exception.LogException();
                return false;
            }
        }

        public static async Task<bool> DownloadCertificate(AttendanceCertificateListItemModel certificateModel)
        {
            try
            {
                if (certificateModel == null) return false;

                ApiCommandResult<AttendanceCertificateApiModel> result = await GuideApiClient.GetAttendanceCertificate(certificateModel.SessionId);
                // Anything other than a Success result is treated as no certificate. Missing bytes
                // make the download fail rather than save an empty file.
                AttendanceCertificateApiModel certificate = result?.ResultCode == ResultCodes.Success ? result.Data : null;
                if (certificate?.FileByteArray == null) return false;

                // A blank certificate name falls back to a fixed name, so the check below never
                // fails. Certificates without a name all get the same name, so they can overwrite
                // each other.
                string documentName = string.IsNullOrEmpty(certificate.CertificateName) ? "attendanceCertificate" : certificate.CertificateName;
                if (string.IsNullOrEmpty(documentName)) return false;

                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    // Since iOS 13 no longer allows saving PDF files locally
                    // (see https://developer.apple.com/forums/thread/128520)
                    // we have no choice but to just download the file in the App's Documents folder
                    // So instead of trying to save in downloads folder, we'll open the file as we do for pdf files

                    string localDocumentFilePath = await FetchPdfFileFromBytesAsync(certificate.FileByteArray, documentName);

                    if (string.IsNullOrEmpty(localDocumentFilePath))
                        return false;

                    return await DependencyService.Get<IOpenFileInNativeApplication>().OpenFileInNativeApplication(localDocumentFilePath);
                }

                // Unlike documents, certificates skip the local cache and are saved straight to
                // Downloads.
                return await DependencyService.Get<ILocalFolder>().SaveFileInDownloadsFolder(documentName, certificate.FileByteArray);
            }
            catch (Exception exception)
            {
                exception.LogException();
                return false;
            }
        }

        /// <summary>
        /// Removes the "file:///" prefix from file service paths.
        /// </summary>
        /// <param name="fileUri">FileUri (eg file:///data/data/com.example.app/files/myfile.pdf).</param>
        /// <returns>Returns the file path without the "file:///" prefix.</returns>
        public static string StripFileUriPrefix(string fileUri)
        {
            try
            {
                // Every occurrence is removed, not just a leading one. A path without the prefix
                // comes back unchanged.
                return string.IsNullOrEmpty(fileUri) ? null : fileUri.Replace("file:///", "");
            }
            catch (Exception exception)
            {
                exception.LogException();
                return null;
            }
        }
    }

}
