/*
 * Loads an attendance certificate, either for the whole event or, when a session id is given, for
 * one session, and saves it as a local PDF. LoadCertificate runs its checks in order: sign-in,
 * event registration, the API call, check-in, and whether file bytes came back. Only after all of
 * them pass does it write the file. Each refusal sets a localized ErrorMessage and returns false.
 * IsBusy is held true for the whole call.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using Jolly.Eventleaf.Api.Models;
using System;
using System.Threading.Tasks;

namespace EvdeTo.ViewModel.Shared
{
    public partial class ViewAttendanceCertificateViewModel : BaseViewModel
    {
        /// <summary>
        /// Null means the event as a whole. It is passed as-is to the API and also chooses between
        /// the event and session check-in messages.
        /// </summary>
        private int? _sessionId;

        [ObservableProperty]
        private string certificateDisplayName;

        [ObservableProperty]
        private string errorMessage;

        /// <summary>
        /// Set only when LoadCertificate returns true, so callers should read it only after a
        /// successful load.
        /// </summary>
        public string CertificateLocalUri { get; set; }

        public ViewAttendanceCertificateViewModel() { }

        public ViewAttendanceCertificateViewModel(int? sessionId)
        {
            try
            {
                _sessionId = sessionId;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        /// <summary>
        /// When an exception is caught it is logged and false is returned, but ErrorMessage is not
        /// updated, so it keeps any earlier value.
        /// </summary>
        public async Task<bool> LoadCertificate()
        {
            try
            {
                IsBusy = true;

                // Sign-in is tested before registration, so an anonymous user sees the log-in
                // message, not the registration one.
                if (!SettingsHelper.Instance.IsUserSignedIn())
                {
                    ErrorMessage = Strings.LogInRequiredToAccessCertificatesMessage;
                    return false;
                }

                if (!SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    // Two line breaks separate the registration notice from the hint to sign in as
                    // a different user.
                    ErrorMessage = $"{Strings.RegistrationRequiredToAccessCertificatesMessage}{Environment.NewLine}{Environment.NewLine}{Strings.LogInAsDifferentUserMessage}";
                    return false;
                }

                var apiResult = await GuideApiClient.GetAttendanceCertificate(_sessionId);

                // A missing result, a non-success code or empty data are all reported as a
                // connection error.
                if (apiResult == null || apiResult.ResultCode != ResultCodes.Success || apiResult.Data == null)
                {
                    ErrorMessage = Strings.ConnectionErrorMessage;
                    return false;
                }

                var model = apiResult.Data;

                if (model == null)
                {
                    ErrorMessage = Strings.DataFetchErrorMessage;
                    return false;
                }

                // The name is set before the check-in test, so it can still be shown when access
                // is refused.
                CertificateDisplayName = model.CertificateName;

                if (!model.IsCheckedIn)
                {
                    // For example, a null _sessionId gives the event check-in message, and 42
                    // gives the session one.
                    ErrorMessage = !_sessionId.HasValue
                        ? Strings.CheckInRequiredToAccessEventAttendanceCertificate
                        : Strings.CheckInRequiredToAccessSessionAttendanceCertificate;

                    return false;
                }

                if (model.FileByteArray == null)
                {
                    ErrorMessage = Strings.NoAttendanceCertificateLoaded;
                    return false;
                }

                // An empty returned path is treated as a failure to write the file.
                var localFilePath = await CommonHelper.FetchPdfFileFromBytesAsync(model.FileByteArray, model.CertificateName);

                if (string.IsNullOrEmpty(localFilePath))
                {
                    ErrorMessage = Strings.GeneralErrorMessage;
                    return false;
                }

                CertificateLocalUri = localFilePath;
                return true;
            }
            catch (Exception e)
            {
                e.LogException();
                return false;
            }
            finally
            {
                // Runs on every exit, including early returns and caught exceptions, so IsBusy is
                // always cleared.
                IsBusy = false;
            }
        }
    }
}
