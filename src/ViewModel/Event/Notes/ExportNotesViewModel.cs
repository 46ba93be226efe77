/*
 * Backs a screen that emails the signed-in user's event notes to an address they enter, in a
 * chosen file format. The constructor first sends the user to sign-in or event selection if either
 * is missing, then fetches per-category note counts whose sum is shown as the total. The send
 * command validates the address, calls the export API on a worker thread, briefly shows a success
 * flag, then leaves the page. ShowIndicator brackets the API call and is cleared on every exit.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using static EvdeTo.Helpers.SettingsHelper;
using static EvdeTo.Helpers.StringHelper;
using static EvdeTo.Helpers.SelectedEventHelper;

namespace EvdeTo.ViewModel.Event.Notes
{
    public partial class ExportNotesViewModel : BaseViewModel
    {
        #region Constructor

        /// <summary>
        /// On either redirect the constructor returns early, so RegistrationId and all three counts
        /// stay at 0.
        /// </summary>
        public ExportNotesViewModel()
        {
            if (!SettingsHelper.Instance.IsUserSignedIn())
            {
                NavigationService.GoToLogInEmailPage();

                return;
            }

            if (!SelectedEventHelper.Instance.IsEventLoaded())
            {
                NavigationService.GoToMyEventsPage();

                return;
            }

            RegistrationId = SelectedEventHelper.Instance.UserProfile.RegistrationId;

            SetNotesCount();
        }

        #endregion

        #region Observables

        [ObservableProperty]
        private string email;

        [ObservableProperty]
        private ExportFileType selectedEmailFileType;

        [ObservableProperty]
        private bool showActionSuccessfulMessage;

        [ObservableProperty]
        private bool showIndicator;

        #endregion

        #region Properties

        private int RegistrationId { get; }

        private int SessionNotesCount { get; set; }

        private int SpeakerNotesCount { get; set; }

        private int ExhibitorNotesCount { get; set; }

        /// <summary>
        /// Sums the three counts fetched by SetNotesCount, for example 3 session, 2 speaker and 1
        /// exhibitor notes give 6.
        /// </summary>
        public int NumberOfNotes
        {
            get => SessionNotesCount + SpeakerNotesCount + ExhibitorNotesCount;
        }

        #endregion

        #region Commands

        [RelayCommand]
        private async Task SendEmail()
        {
            try
            {
                if (string.IsNullOrEmpty(Email))
                {
                    ShowErrorMessage(Strings.EmailMissingTitle, Strings.EmailMissingMessage);

                    return;
                }

                // An empty address and a malformed one show the same title and message.
                if (!IsEmailAddressValid(Email))
                {
                    ShowErrorMessage(Strings.EmailMissingTitle, Strings.EmailMissingMessage);

                    return;
                }

                ShowIndicator = true;

                var emailSentSuccessfully = false;

                // The API call runs off the calling thread; a return inside the lambda exits only
                // the lambda, leaving emailSentSuccessfully false.
                await Task.Run(() =>
                {
                    var result = GuideApiClient.SendExportedEventNotesEmail(RegistrationId, Email, SelectedEmailFileType);

                    if (result is null || result.ResultCode != ResultCodes.Success)
                    {
                        GeneralErrorApiResultHandle(ResultCodes.Failed, "");

                        return;
                    }

                    emailSentSuccessfully = result.Data;
                });

                // A failed or false result returns here without navigating, and the finally block
                // still hides the indicator.
                if (!emailSentSuccessfully)
                    return;

                ShowIndicator = false;

                ShowActionSuccessfulMessage = true;

                // After two seconds the flag is cleared only if it is still set, and the page is
                // popped after that wait.
                await Task.Delay(2000)
                    .ContinueWith(_ =>
                    {
                        if (!ShowActionSuccessfulMessage)
                            return;

                        ShowActionSuccessfulMessage = false;
                    });

                await NavigationService.PopNavigationStack();
            }
            catch (Exception ex)
            {
                ex.LogException();

                ShowIndicator = false;
            }
            finally
            {
                // Runs on every path, including validation returns and exceptions, so the
                // indicator never stays on.
                ShowIndicator = false;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Called synchronously from the constructor; on a failed result or an exception the counts
        /// keep their prior values, which start at 0.
        /// </summary>
        private void SetNotesCount()
        {
            try
            {
                var result = GuideApiClient.GetNotesSummary();

                if (result?.Data is null || result.ResultCode != ResultCodes.Success)
                    return;

                if (result.Data is null)
                    return;

                SessionNotesCount = result.Data.SessionNotesCount;
                SpeakerNotesCount = result.Data.SpeakerNotesCount;
                ExhibitorNotesCount = result.Data.ExhibitorNotesCount;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion
    }
}
