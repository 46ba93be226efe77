/*
 * Shows one exhibitor's details through a view model built from the exhibitor id, reloading its
 * data whenever the page appears, and lets the user view, download or share the exhibitor's
 * documents. Each document handler takes the DocumentModel from the tap parameter, stops with an
 * alert when the document is marked unavailable to unregistered users, sets a busy flag around the
 * asynchronous work and logs any exception instead of letting it escape the async void handler.
 * Viewing sets the view model's IsBusy, while downloading and sharing set the page's own IsBusy.
 */
namespace EvdeTo.Views.Event.Exhibitors;

using Helpers;
using Helpers.Extensions;
using Jolly.Eventleaf.Api.Models.Guide;
using Views.Shared;
using ViewModel.Event.Exhibitors;
using DevicePlatform = Microsoft.Maui.Devices.DevicePlatform;

/// <summary>
/// Implements the exhibitors page in the appliacation.
/// </summary>
public partial class ExhibitorPage : BaseContentPage
{
    private readonly ExhibitorViewModel _viewModel;

    /// <summary>
    /// Initializes a new instance of the <see cref="ExhibitorPage"/> class.
    /// </summary>
    /// <param name="eventExhibitorId">The event exhibitor id.</param>
    public ExhibitorPage(int eventExhibitorId) : base(true)
    {
        try
        {
            this.InitializeComponent();
            this._viewModel = new ExhibitorViewModel(eventExhibitorId);
            // Subscribed before the binding context is set, so errors the view model raises while
            // bound reach this page.
            this._viewModel.ShowErrorMessageEvent += this.OnShowErrorMessage;
            this.BindingContext = this._viewModel;
            // EventInfo may be null, which makes displayName null and selects the localized
            // default title; an event-specific name is used only when it is non-empty.
            var displayName = SelectedEventHelper.Instance.EventInfo?.ExhibitorsDisplayName;
            this.Title = !string.IsNullOrEmpty(displayName) ? displayName : LocalizedResources.Strings.Exhibitors;
        }
        catch (Exception exc)
        {
            exc.LogException();
        }
    }

    /// <summary>
    /// On Appearing of page.
    /// </summary>
    protected override void OnAppearing()
    {
        try
        {
            base.OnAppearing();
            // Runs on every appearance, not only the first, so returning to the page fetches the
            // exhibitor data again.
            this._viewModel.GetData();
        }
        catch (Exception exc)
        {
            exc.LogException();
        }
    }

    /// <summary>
    /// Handles Tapped event of view document.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="eventArgs">The event data.</param>
    private async void ViewDocument_OnTapped(object sender, EventArgs eventArgs)
    {
        try
        {
            // A null argument, non-tap arguments or a parameter of another type all end here
            // silently.
            if ((eventArgs as TappedEventArgs)?.Parameter is not DocumentModel documentModel)
            {
                return;
            }

            // This check comes before any busy state is set, so a blocked document never shows the
            // busy indicator.
            if (documentModel.NotAvailableToUnregistered)
            {
                await this.DisplayAlert(LocalizedResources.Strings.DocumentNotAvailable, LocalizedResources.Strings.DocumentNotAvailableToUnregistered, LocalizedResources.Strings.Close);
                return;
            }

            this._viewModel.IsBusy = true;
            // A false result means no PDF viewer or native application could open the file, which
            // is reported to the user with an alert.
            if (!await CommonHelper.OpenFileInPdfViewerOrNativeApplication(documentModel))
            {
                await this.DisplayAlert(LocalizedResources.Strings.NoApplicationFoundTitle, LocalizedResources.Strings.NoApplicationFoundMessage, LocalizedResources.Strings.Close);
            }

            this._viewModel.IsBusy = false;
        }
        catch (Exception exc)
        {
            exc.LogException();
        }
    }

    /// <summary>
    /// Click on Download Document Image.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="eventArgs">The event data.</param>
    private async void DownloadDocument_OnTapped(object sender, EventArgs eventArgs)
    {
        try
        {
            if ((eventArgs as TappedEventArgs)?.Parameter is not DocumentModel documentModel)
            {
                return;
            }

            if (documentModel.NotAvailableToUnregistered)
            {
                await this.DisplayAlert(LocalizedResources.Strings.DocumentNotAvailable, LocalizedResources.Strings.DocumentNotAvailableToUnregistered, LocalizedResources.Strings.Close);
                return;
            }

            this.IsBusy = true;

            // Returns false on a failed download, shown below with the general error message.
            var downloadStatus = await CommonHelper.DownloadDocument(documentModel);
            // Cleared before the alert is awaited; the finally block clears it again for the
            // exception path.
            this.IsBusy = false;

            if (!downloadStatus)
            {
                await this.DisplayAlert(LocalizedResources.Strings.DocumentNotAvailable, LocalizedResources.Strings.GeneralErrorMessage, LocalizedResources.Strings.Close);
            }
        }
        catch (Exception exc)
        {
            exc.LogException();
        }
        finally
        {
            this.IsBusy = false;
        }
    }

    /// <summary>
    /// Click on Share Document Image.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="eventArgs">The event data.</param>
    private async void ShareDocument_OnTapped(object sender, EventArgs eventArgs)
    {
        try
        {
            if ((eventArgs as TappedEventArgs)?.Parameter is not DocumentModel documentModel)
            {
                return;
            }

            if (documentModel.NotAvailableToUnregistered)
            {
                await this.DisplayAlert(LocalizedResources.Strings.DocumentNotAvailable, LocalizedResources.Strings.DocumentNotAvailableToUnregistered, LocalizedResources.Strings.Close);
                return;
            }

            this.IsBusy = true;
            // Fetches the file locally first, because ShareFile is built from the returned file
            // name rather than the remote URI.
            var fileName = await CommonHelper.FetchFileAsync(documentModel.DocumentUri, documentModel.FileName, false);
            var shareRequest = new Microsoft.Maui.ApplicationModel.DataTransfer.ShareFileRequest
            {
                File = new Microsoft.Maui.ApplicationModel.DataTransfer.ShareFile(fileName),
                PresentationSourceBounds = DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Idiom == DeviceIdiom.Tablet
                    ? sender.GetBoundingRectangle()
                    : Rect.Zero
            };

            await Share.RequestAsync(shareRequest);
            this.IsBusy = false;
        }
        catch (Exception exc)
        {
            exc.LogException();
        }
        finally
        {
            // Clears the flag even when fetching or sharing throws.
            this.IsBusy = false;
        }
    }
}
