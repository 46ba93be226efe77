/*
 * Lets the user write a note on one exhibitor of the selected event and save it through
 * GuideApiClient. The constructor builds the picker list, a placeholder entry followed by
 * SelectedEventHelper's exhibitors, and preselects the requested exhibitor. SaveExhibitorNotes
 * checks the selection and the trimmed note, sends it on a background task, then reports any
 * failure or shows a success flag for two seconds and pops the page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Exhibitors;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;

namespace EvdeTo.ViewModel.Event.Notes;

public partial class AddExhibitorNoteViewModel : BaseViewModel
{
	[ObservableProperty]
	private string note;

	[ObservableProperty]
	private bool showActionSuccessfulMessage;

	[ObservableProperty]
	private string submitFailedMessage;

	public List<EventExhibitorSummaryViewModel> ExhibitorList { get; set; }

	public EventExhibitorSummaryViewModel SelectedExhibitor { get; set; }

	private ResultCodes DataFetchResultCode { get; set; }

	public AddExhibitorNoteViewModel() { }

	public AddExhibitorNoteViewModel(int exhibitorId)
	{
		try
		{
			// The placeholder sets only a name; the save path rejects any selection whose id is
			// below 1.
			List<EventExhibitorSummaryViewModel> items = new List<EventExhibitorSummaryViewModel>
			{
				new EventExhibitorSummaryViewModel
				{
					ExhibitorName = Strings.Select
				}
			};
			items.AddRange(SelectedEventHelper.Instance.ExhibitorList);
			ExhibitorList = items;
			// Null when no exhibitor has that id, leaving the picker without a selection.
			SelectedExhibitor = ExhibitorList?.FirstOrDefault((EventExhibitorSummaryViewModel x) => x.ExhibitorId == exhibitorId);
		}
		catch (Exception ex)
		{
			ex.LogException();
		}
	}

	public async void SaveExhibitorNotes()
	{
		try
		{
			IsBusy = true;
			// Early returns leave IsBusy to the finally block.
			if (SelectedExhibitor == null || SelectedExhibitor.ExhibitorId < 1)
			{
				string exhibitorsDisplayName = SelectedEventHelper.Instance.EventInfo?.GetExhibitorsDisplayNameOrDefault();
				await Task.Run(delegate
				{
					ShowErrorMessage(exhibitorsDisplayName, string.Format(Strings.SelectFromList, exhibitorsDisplayName));
				});
				return;
			}
			// Trimming writes back to the bound note, so text of only spaces becomes empty and
			// fails the next check.
			Note = Note?.Trim();
			if (string.IsNullOrEmpty(Note))
			{
				await Task.Run(delegate
				{
					ShowErrorMessage(Strings.Note, Strings.NoteCannotBeNullMessage);
				});
				return;
			}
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
				ApiCommandResult<bool> apiCommandResult = GuideApiClient.SaveExhibitorNote(SelectedExhibitor.ExhibitorId, Note);
				if (apiCommandResult == null || apiCommandResult.ResultCode == ResultCodes.NoDataFetched)
				{
					DataFetchResultCode = ResultCodes.NoDataFetched;
				}
				else
				{
					DataFetchResultCode = apiCommandResult.ResultCode;
					// Server text is kept only when Data is false; a failure code with Data true
					// goes to the general handler.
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
