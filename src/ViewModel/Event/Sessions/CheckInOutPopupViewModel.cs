/*
 * Checks the user into or out of a session, with an optional code, and shows the matching title
 * and instructions. The CheckInOut command chooses ExecuteCheckIn or ExecuteCheckOut from the mode
 * set in the constructor. Each one runs on the main thread, calls the API on a worker thread and
 * maps the result code to a specific message. It then falls back to the shared error handler, or
 * to a failure message when the call returns false. On success it shows a confirmation, waits two
 * seconds, then raises ReloadSession and ClosePopup in that order. IsBusy guards against
 * overlapping submissions and is cleared in every exit path.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;

namespace EvdeTo.ViewModel.Event.Sessions
{
    public partial class CheckInOutPopupViewModel : BaseViewModel
    {
        /// <summary>
        /// Chains to the main constructor as session 0 in check-out mode with no code required.
        /// </summary>
        public CheckInOutPopupViewModel() : this(0 ,false, false)
        {
        }

        #region Properties

        private readonly bool _isCheckIn;
        private readonly int _sessionId;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsSubmitButtonEnabled))]
        public partial string Code { get; set; }

        [ObservableProperty]
        public partial bool IsCodeRequired { get; set; }

        [ObservableProperty]
        public partial bool ShowActionSuccessfulMessage { get; set; } = false;

        public string Title => _isCheckIn ? Strings.CheckIn : Strings.CheckOut;
        /// <summary>
        /// Picks one of four messages from the two flags. For example, check-in mode with
        /// IsCodeRequired false shows CheckInConfirmationMsg, and check-out mode with a code
        /// required shows EnterSessionCheckOutCode.
        /// </summary>
        public string Instructions
            => _isCheckIn && IsCodeRequired ? Strings.EnterSessionCheckInCode :
                _isCheckIn && !IsCodeRequired ? Strings.CheckInConfirmationMsg :
                !_isCheckIn && IsCodeRequired ? Strings.EnterSessionCheckOutCode : Strings.CheckOutConfirmationMsg;

        public int MaxCodeLen => 20;

        /// <summary>
        /// With no code required the button depends only on IsBusy. With a code required, a blank
        /// or whitespace-only Code such as "  " disables it.
        /// </summary>
        public bool IsSubmitButtonEnabled => !IsBusy && (!IsCodeRequired || !string.IsNullOrWhiteSpace(Code));

        public CheckInOutPopupViewModel(int sessionId, bool isCheckIn, bool isCodeRequired)
        {
            _isCheckIn = isCheckIn;
            _sessionId = sessionId;
            IsCodeRequired = isCodeRequired;
        }

        #endregion

        #region Commands

        [RelayCommand]
        private async Task CheckInOut()
        {
            if (_isCheckIn)
            {
                await ExecuteCheckIn();
            }
            else
            {
                await ExecuteCheckOut();
            }
        }

        [RelayCommand]
        private void Close()
        {
            try 
            {
                ClosePopup?.Invoke();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }

        }

        #endregion

        public event Action ClosePopup;
        /// <summary>
        /// Raised just before ClosePopup after a successful check-in or check-out, so the caller
        /// can refresh the session before the popup goes away.
        /// </summary>
        public event Action ReloadSession;

        private async Task ExecuteCheckIn()
        {
            // Everything that follows runs as main-thread work. Only the API call itself is moved
            // to a worker thread.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    // Repeats the button's rule, so calling the command directly cannot send an
                    // empty required code.
                    if (IsCodeRequired && string.IsNullOrWhiteSpace(Code))
                    {
                        return;
                    }

                    // Blocks a second submission while one is in progress. Returning here still
                    // runs the finally block, which sets IsBusy to false.
                    if (IsBusy)
                    {
                        return;
                    }

                    IsBusy = true;
                    var checkInResult = false;
                    ResultCodes? dataFetchResultCode = null;

                    await Task.Run(() =>
                    {
                        var result = GuideApiClient.SelfCheckInForSession(_sessionId, Code);
                        // If the API returns null, dataFetchResultCode stays null and
                        // checkInResult is false. The null code then fails the success comparison
                        // below and goes to GeneralErrorApiResultHandle.
                        dataFetchResultCode = result?.ResultCode;

                        checkInResult = result?.Data ?? false;
                    });

                    // The specific result codes are tested before the generic non-success check,
                    // so they get their own messages instead of the general handler.
                    if (dataFetchResultCode is ResultCodes.SessionRegistrationRequiredForSelfCheckIn)
                    {
                        ShowErrorMessage(Strings.Alert, Strings.SessionRegistrationRequiredForSelfCheckIn);
                        return;
                    }

                    if (dataFetchResultCode is ResultCodes.InvalidCheckInOutCode)
                    {
                        ShowErrorMessage(Strings.Alert, Strings.InvalidCheckInCode);
                        return;
                    }

                    if (dataFetchResultCode != ResultCodes.ApiCommandSuccessful)
                    {
                        GeneralErrorApiResultHandle(dataFetchResultCode);
                        return;
                    }

                    // A successful result code can still carry false data, and that case shows
                    // CheckInFailed with no title.
                    if (!checkInResult)
                    {
                        ShowErrorMessage(null, Strings.CheckInFailed);
                        return;
                    }

                    // IsBusy is cleared before the two-second delay, so the success message shows
                    // with the popup no longer busy.
                    IsBusy = false;

                    ShowActionSuccessfulMessage = true;

                    await Task.Delay(2000);
                    ReloadSession?.Invoke();
                    ClosePopup?.Invoke();
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        private async Task ExecuteCheckOut()
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    if (IsCodeRequired && string.IsNullOrWhiteSpace(Code))
                    {
                        return;
                    }

                    if (IsBusy)
                    {
                        return;
                    }

                    IsBusy = true;
                    var checkInResult = false;
                    ResultCodes? dataFetchResultCode = null;

                    await Task.Run(() =>
                    {
                        var result = GuideApiClient.SelfCheckOutForSession(_sessionId, Code);
                        dataFetchResultCode = result?.ResultCode;
                        checkInResult = result?.Data ?? false;
                    });

                    // Check-out is tested against the same
                    // SessionRegistrationRequiredForSelfCheckIn result code as check-in, but shows
                    // the check-out wording.
                    if (dataFetchResultCode is ResultCodes.SessionRegistrationRequiredForSelfCheckIn)
                    {
                        ShowErrorMessage(Strings.Alert, Strings.SessionRegistrationRequiredForSelfCheckOut);
                        return;
                    }

                    if (dataFetchResultCode is ResultCodes.InvalidCheckInOutCode)
                    {
                        ShowErrorMessage(Strings.Alert, Strings.InvalidCheckOutCode);
                        return;
                    }

                    if (dataFetchResultCode != ResultCodes.ApiCommandSuccessful)
                    {
                        GeneralErrorApiResultHandle(dataFetchResultCode);
                        return;
                    }

                    // The local keeps the check-in name, but here it holds the Data flag returned
                    // by the check-out call.
                    if (!checkInResult)
                    {
                        ShowErrorMessage(null, Strings.CheckOutFailed);
                        return;
                    }

                    IsBusy = false;

                    ShowActionSuccessfulMessage = true;

                    await Task.Delay(2000);
                    ReloadSession?.Invoke();
                    ClosePopup?.Invoke();
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
                finally
                {
                    IsBusy = false;
                }
            });

        }
    }
}
