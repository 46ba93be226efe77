/*
 * Collects a notification title and message, optionally narrowed to chosen registration options,
 * and sends them through GuideApiClient. Choosing options is handed out: the RegistrationOption
 * command raises ShowFilterPopup with the current selection, and the handler returns the new list
 * through ApplyPopupFilter. SendNotification runs IsNotificationValid first, then calls the API on
 * a background task and either reports the failure or shows a two-second success flag before
 * popping the page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Exhibitors;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;

namespace EvdeTo.ViewModel.Event.Notifications;

public partial class SendNotificationViewModel : BaseViewModel
{
	public delegate void ShowFilterPopupDelegate(List<RegistrationOptionViewModel> selectedRegistrationOptions);

	private const int MaxLengthShortName = 55;

	private const int MaxLengthShortText = 255;

	[ObservableProperty]
	private bool showActionSuccessfulMessage;

	public string Message { get; set; }

	public string NotificationTitle { get; set; }

	public string SendFailedMessage { get; set; }

	public List<RegistrationOptionViewModel> SelectedRegistrationOptions { get; set; }

	/// <summary>
	/// A null or empty selection gives false, since a lifted comparison with null is false.
	/// </summary>
	public bool ShowRegistrationOptionAddButton => SelectedRegistrationOptions?.Count > 0;

	/// <summary>
	/// Joins option titles with commas, e.g. titles A, B and C give "A, B, C"; Aggregate needs a
	/// non-empty sequence, hence the count check.
	/// </summary>
	public string SelectedRegistrationOptionsDescription => SelectedRegistrationOptions != null && SelectedRegistrationOptions.Count != 0 ? SelectedRegistrationOptions.Select((RegistrationOptionViewModel r) => r.Title).Aggregate((string a, string b) => a + ", " + b) : string.Empty;

	public async Task<bool> IsNotificationValid()
	{
		try
		{
			if (string.IsNullOrWhiteSpace(NotificationTitle))
			{
				await Task.Run(delegate
				{
					ShowErrorMessage(Strings.NotificationName, Strings.NotificationNameCannotBeNullMessage);
				});
				return false;
			}
			// Lengths are measured on the untrimmed text, so leading and trailing spaces count
			// toward the 55 and 255 limits.
			if (NotificationTitle.Length > 55)
			{
				await Task.Run(delegate
				{
					ShowErrorMessage(Strings.NotificationName, Strings.NotificationNameMaxLengthErrorMessage);
				});
				return false;
			}
			if (string.IsNullOrWhiteSpace(Message))
			{
				await Task.Run(delegate
				{
					ShowErrorMessage(Strings.Message, Strings.NotificationMessageCannotBeNullMessage);
				});
				return false;
			}
			if (Message.Length > 255)
			{
				await Task.Run(delegate
				{
					ShowErrorMessage(Strings.Message, Strings.NotificationMessageMaxLengthErrorMessage);
				});
				return false;
			}
			return true;
		}
		catch (Exception ex)
		{
			ex.LogException();
			return false;
		}
	}

	public async void SendNotification()
	{
		try
		{
			IsBusy = true;
			if (!(await IsNotificationValid()))
			{
				return;
			}
			ResultCodes? dataFetchResultCode = null;
			// An empty list is sent when no options are chosen.
			List<int> selectedRegOptionIds = new List<int>();
			string errorMessage = null;
			await Task.Run(delegate
			{
				if (SelectedRegistrationOptions != null && SelectedRegistrationOptions.Count > 0)
				{
					selectedRegOptionIds = SelectedRegistrationOptions.Select((RegistrationOptionViewModel r) => r.RegistrationOptionId).ToList();
				}
				ApiCommandResult<bool> sendNotificationResult = GuideApiClient.SendNotification(NotificationTitle, Message, selectedRegOptionIds);
				if (sendNotificationResult == null || sendNotificationResult.ResultCode == ResultCodes.NoDataFetched)
				{
					dataFetchResultCode = ResultCodes.NoDataFetched;
				}
				else
				{
					dataFetchResultCode = sendNotificationResult.ResultCode;
					// Server text is kept whenever the code is not a success, regardless of Data.
					if (dataFetchResultCode != ResultCodes.OperationSuccessful && !string.IsNullOrEmpty(sendNotificationResult.ErrorMessage))
					{
						errorMessage = sendNotificationResult.ErrorMessage;
					}
				}
			});
			if (dataFetchResultCode != ResultCodes.OperationSuccessful)
			{
				if (string.IsNullOrEmpty(errorMessage))
				{
					GeneralErrorApiResultHandle(dataFetchResultCode);
				}
				else if (errorMessage.Length > 40)
				{
					ShowErrorMessage(Strings.Alert, errorMessage);
				}
				else
				{
					// SendFailedMessage is a plain property, so the change notice is raised by
					// hand.
					SendFailedMessage = errorMessage;
					OnPropertyChanged("SendFailedMessage");
				}
				return;
			}
			// IsBusy stays true through the banner and navigation and is cleared only in the
			// finally block.
			ShowActionSuccessfulMessage = true;
			await Task.Delay(2000).ContinueWith(delegate
			{
				if (ShowActionSuccessfulMessage)
				{
					ShowActionSuccessfulMessage = false;
				}
			});
			await NavigationService.PopNavigationStack();
		}
		catch (Exception ex)
		{
			ex.LogException();
		}
		finally
		{
			IsBusy = false;
		}
	}

	[RelayCommand]
	private void RegistrationOption()
	{
		try
		{
			// Passes the current selection, possibly null, to the handler; with no subscriber
			// nothing happens.
			this.ShowFilterPopup?.Invoke(SelectedRegistrationOptions);
		}
		catch (Exception ex)
		{
			ex.LogException();
		}
	}

	public event ShowFilterPopupDelegate ShowFilterPopup;

	public void ApplyPopupFilter(List<RegistrationOptionViewModel> selectedRegistrationOptions)
	{
		try
		{
			SelectedRegistrationOptions = selectedRegistrationOptions;
			// Both computed properties depend on the list, so each needs its own notice for bound
			// views to refresh.
			OnPropertyChanged("SelectedRegistrationOptionsDescription");
			OnPropertyChanged("ShowRegistrationOptionAddButton");
		}
		catch (Exception ex)
		{
			ex.LogException();
		}
	}
}
