/*
 * Lets the user write a note on one session of the selected event and save it through
 * GuideApiClient. The constructor prepends a placeholder titled with Strings.Select to
 * SelectedEventHelper's session list and preselects the session whose EventSessionId matches the
 * argument. SaveSessionNotes validates the selection and note text, sends the note on a background
 * task, then shows the failure or a two-second success flag before popping the page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Sessions;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;

namespace EvdeTo.ViewModel.Event.Notes;

public partial class AddSessionNoteViewModel : BaseViewModel
{
	[ObservableProperty]
	private string note;

	[ObservableProperty]
	private bool showActionSuccessfulMessage;

	[ObservableProperty]
	private string submitFailedMessage;

	public List<SessionListItemViewModel> SessionList { get; set; }

	public SessionListItemViewModel SelectedSession { get; set; }

	/// <summary>
	/// Set by each save inside the background task and read once that task completes.
	/// </summary>
	private ResultCodes DataFetchResultCode { get; set; }

	public AddSessionNoteViewModel() { }

	public AddSessionNoteViewModel(int sessionId)
	{
		try
		{
			List<SessionListItemViewModel> items = new List<SessionListItemViewModel>
			{
				new SessionListItemViewModel
				{
					Title = Strings.Select
				}
			};
			items.AddRange(SelectedEventHelper.Instance.SessionList);
			SessionList = items;
			// If no session matches, the selection stays null and saving asks the user to pick
			// one.
			SelectedSession = SessionList?.FirstOrDefault((SessionListItemViewModel x) => x.EventSessionId == sessionId);
		}
		catch (Exception ex)
		{
			ex.LogException();
		}
	}

	public async void SaveSessionNotes()
	{
		try
		{
			IsBusy = true;
			if (SelectedSession == null || SelectedSession.EventSessionId < 1)
			{
				string agendaDisplayName = SelectedEventHelper.Instance.EventInfo?.GetAgendaDisplayNameOrDefault();
				await Task.Run(delegate
				{
					ShowErrorMessage(agendaDisplayName, string.Format(Strings.SelectItemFromAgenda, agendaDisplayName));
				});
				return;
			}
			// A null note stays null and is caught by the empty check below.
			Note = Note?.Trim();
			if (string.IsNullOrEmpty(Note))
			{
				await Task.Run(delegate
				{
					ShowErrorMessage(Strings.Note, Strings.NoteCannotBeNullMessage);
				});
				return;
			}
			// The limit applies after trimming, so surrounding spaces do not count toward it.
			if (Note.Length > CommonHelper.MaxLengthForNotes)
			{
				await Task.Run(delegate
				{
					ShowErrorMessage(Strings.Note, string.Format(Strings.FieldTooLong, Strings.Notes, CommonHelper.MaxLengthForNotes));
				});
				return;
			}
			string errorMessage = null;
			await Task.Run(delegate
			{
				ApiCommandResult<bool> apiCommandResult = GuideApiClient.SaveSessionNote(SelectedSession.EventSessionId, Note);
				if (apiCommandResult == null || apiCommandResult.ResultCode == ResultCodes.NoDataFetched)
				{
					DataFetchResultCode = ResultCodes.NoDataFetched;
				}
				else
				{
					DataFetchResultCode = apiCommandResult.ResultCode;
					if (!apiCommandResult.Data && !string.IsNullOrEmpty(apiCommandResult.ErrorMessage))
					{
						errorMessage = apiCommandResult.ErrorMessage;
					}
				}
			});
			if (DataFetchResultCode != ResultCodes.OperationSuccessful)
			{
				if (string.IsNullOrEmpty(errorMessage))
				{
					// Reached for a failure without server text, including a null API result
					// mapped to NoDataFetched.
					GeneralErrorApiResultHandle(DataFetchResultCode);
				}
				else if (errorMessage.Length > 40)
				{
					ShowErrorMessage(Strings.Alert, errorMessage);
				}
				else
				{
					SubmitFailedMessage = errorMessage;
				}
				return;
			}
			// Cleared before the banner so the busy state ends as the success flag appears.
			IsBusy = false;
			ShowActionSuccessfulMessage = true;
			await Task.Delay(2000).ContinueWith(delegate
			{
				ShowActionSuccessfulMessage = false;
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
}
