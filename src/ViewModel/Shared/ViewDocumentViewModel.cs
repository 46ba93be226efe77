/*
 * Wraps a remote document so it can be downloaded and opened from a local path. The constructor
 * copies the display name, file name and remote URI from a DocumentModel. LoadDocument then
 * downloads the file only when the remote URI has a .pdf extension, and stores the local path.
 * Every failure returns false without any message, and IsBusy is set while it runs.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using Jolly.Eventleaf.Api.Models.Guide;
using System;
using System.Threading.Tasks;

namespace EvdeTo.ViewModel.Shared
{
    public class ViewDocumentViewModel : BaseViewModel
    {
        /// <summary>
        /// Includes the dot, because Path.GetExtension returns the extension with its leading dot.
        /// </summary>
        private const string PdfFileExtension = ".pdf";

        public ViewDocumentViewModel() { }

        public ViewDocumentViewModel(DocumentModel model)
        {
            try
            {
                // A null model leaves every property null, so LoadDocument later stops at the
                // empty remote URI check.
                if (model is null) return;

                DocumentDisplayName = model.DocumentName;
                DocumentFileName = model.FileName;
                DocumentRemoteUri = model.DocumentUri;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        public string DocumentDisplayName { get; set; }

        public string DocumentFileName { get; set; }

        public string DocumentRemoteUri { get; set; }

        /// <summary>
        /// Filled only by a successful LoadDocument.
        /// </summary>
        public string DocumentLocalUri { get; set; }

        public async Task<bool> LoadDocument()
        {
            try
            {
                IsBusy = true;

                if (string.IsNullOrEmpty(DocumentRemoteUri))
                {
                    return false;
                }

                // The extension is read from the remote URI, not from DocumentFileName.
                if (!IsPdfFile(DocumentRemoteUri))
                {
                    return false;
                }

                // The file is saved under DocumentFileName, and an empty returned path counts as a
                // failed download.
                var localFilePath = await CommonHelper.FetchFileAsync(DocumentRemoteUri, DocumentFileName, true);

                if (string.IsNullOrEmpty(localFilePath))
                {
                    return false;
                }

                DocumentLocalUri = localFilePath;
                return true;
            }
            catch (Exception e)
            {
                e.LogException();
                return false;
            }
            finally
            {
                IsBusy = false;
            }
        }

        private static bool IsPdfFile(string fileName)
        {
            try
            {
                // Case is ignored, so ".PDF" matches. A name with no extension yields an empty
                // string and fails.
                return string.Equals(System.IO.Path.GetExtension(fileName), PdfFileExtension, StringComparison.InvariantCultureIgnoreCase);
            }
            catch (Exception e)
            {
                e.LogException();
                return false;
            }
        }
    }
}
