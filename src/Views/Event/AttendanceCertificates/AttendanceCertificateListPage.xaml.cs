/*
 * Lists the user's session attendance certificates and lets each one be viewed, downloaded or
 * shared. The constructor creates the view model, routes its error event to the page and binds it,
 * and each appearance calls GetData. Each tap handler reads the tapped item from the gesture
 * parameter. It then checks sign-in, event registration and the item's check-in status in that
 * order, and stops with a message at the first check that fails. Only after all three pass does it
 * navigate, download or share, and each method logs exceptions instead of letting them escape.
 */
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.AttendanceCertificates;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.AttendanceCertificates;

public partial class AttendanceCertificateListPage : BaseContentPage
{
    /// <summary>
    /// Assigned once in the constructor and read by OnAppearing and the share handler to load data
    /// and fetch certificate files.
    /// </summary>
    readonly AttendanceCertificateListViewModel _viewModel;

    public AttendanceCertificateListPage() : base(true)
    {
        try
        {
            InitializeComponent();
            _viewModel = new AttendanceCertificateListViewModel();
            // Error messages raised inside the view model are shown through this page's
            // OnShowErrorMessage handler.
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = _viewModel;
        }
        catch(Exception ex)
        {
            ex.LogException();
        }
    }

    protected override void OnAppearing()
    {
        try
        {
            base.OnAppearing();

            // Runs on every appearance, not just the first, so the list is fetched again when the
            // user returns from a certificate page.
            _viewModel.GetData();
        }
        catch(Exception ex)
        {
            ex.LogException();
        }
    }

    void ViewCertificate_OnTapped(object? sender, EventArgs eventArgs)
    {
        try
        {
            // A tap with no parameter, or a parameter of another type, is silently ignored.
            if((eventArgs as TappedEventArgs)?.Parameter is not AttendanceCertificateListItemModel attendanceCertificate)
            {
                return;
            }

            // Sign-in is checked before registration, so a signed-out user sees the login message
            // rather than the registration one.
            if(!SettingsHelper.Instance.IsUserSignedIn())
            {
                ShowErrorMessage(Strings.LogInRequired, Strings.LogInRequiredToAccessCertificatesMessage);
                return;
            }

            if(!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
            {
                // The registration message and the hint to log in as a different user are
                // separated by one blank line.
                ShowErrorMessage(Strings.RegistrationRequiredTitle, Strings.RegistrationRequiredToAccessCertificatesMessage + Environment.NewLine + Environment.NewLine + Strings.LogInAsDifferentUserMessage);
                return;
            }

            if(!attendanceCertificate.IsCheckedIn)
            {
                ShowErrorMessage(Strings.CheckInRequired, Strings.CheckInRequiredToAccessSessionAttendanceCertificate);
                return;
            }

            // Only the session id is passed, so the destination page must load the certificate
            // itself.
            NavigationService.GoToViewAttendanceCertificatePage(attendanceCertificate.SessionId);
        }
        catch(Exception ex)
        {
            ex.LogException();
        }
    }

    void DownloadCertificate_OnTapped(object? sender, EventArgs eventArgs)
    {
        try
        {
            if((eventArgs as TappedEventArgs)?.Parameter is not AttendanceCertificateListItemModel attendanceCertificate)
            {
                return;
            }

            if(!SettingsHelper.Instance.IsUserSignedIn())
            {
                ShowErrorMessage(Strings.LogInRequired, Strings.LogInRequiredToAccessCertificatesMessage);
                return;
            }

            if(!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
            {
                ShowErrorMessage(Strings.RegistrationRequiredTitle, Strings.RegistrationRequiredToAccessCertificatesMessage + Environment.NewLine + Environment.NewLine + Strings.LogInAsDifferentUserMessage);
                return;
            }

            if(!attendanceCertificate.IsCheckedIn)
            {
                ShowErrorMessage(Strings.CheckInRequired, Strings.CheckInRequiredToAccessSessionAttendanceCertificate);
                return;
            }

            IsBusy = true;
            // The dispatched work is not awaited, so this handler returns while the download is
            // still running.
            App.AppDispatcher.DispatchAsync(async () =>
            {
                bool response = await CommonHelper.DownloadCertificate(attendanceCertificate);

                // Cleared once the download finishes, whether or not it succeeded.
                IsBusy = false;

                // A false result from DownloadCertificate shows a generic error alert.
                if(!response)
                {
                    await DisplayAlert(Strings.CertificateNotAvailableTitle, Strings.GeneralErrorMessage, Strings.Close);
                }
            });
        }
        catch(Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsBusy = false;
        }
    }

    void ShareCertificate_OnTapped(object? sender, EventArgs eventArgs)
    {
        try
        {
            if((eventArgs as TappedEventArgs)?.Parameter is not AttendanceCertificateListItemModel attendanceCertificate)
            {
                return;
            }

            if(!SettingsHelper.Instance.IsUserSignedIn())
            {
                ShowErrorMessage(Strings.LogInRequired, Strings.LogInRequiredToAccessCertificatesMessage);
                return;
            }

            if(!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
            {
                ShowErrorMessage(Strings.RegistrationRequiredTitle, Strings.RegistrationRequiredToAccessCertificatesMessage + Environment.NewLine + Environment.NewLine + Strings.LogInAsDifferentUserMessage);
                return;
            }

            if(!attendanceCertificate.IsCheckedIn)
            {
                ShowErrorMessage(Strings.CheckInRequired, Strings.CheckInRequiredToAccessSessionAttendanceCertificate);
                return;
            }

            App.AppDispatcher.DispatchAsync(async () =>
            {
                // Unlike the download path, the certificate file comes from the view model by
                // session id rather than from the list item.
                string? certificateFile = await _viewModel.GetCertificateFile(attendanceCertificate.SessionId);

                // A null file ends the share without any message being shown here.
                if(certificateFile == null)
                {
                    return;
                }

                ShareFileRequest request = new ShareFileRequest
                {
                    File = new ShareFile(certificateFile)
                };
                // On iOS tablets the share sheet is anchored to the tapped element's bounds. On
                // other devices Rect.Zero is used.
                request.PresentationSourceBounds = DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Idiom == DeviceIdiom.Tablet ? ViewHelper.GetBoundingRectangle(sender) : Rect.Zero;

                await Share.RequestAsync(request);
            });

            IsBusy = false;
        }
        catch(Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsBusy = false;
        }
    }
}
