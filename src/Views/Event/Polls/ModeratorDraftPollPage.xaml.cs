using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Polls;
using EvdeTo.Views.Shared;
using Microsoft.Maui.Controls.Xaml;
using LocalizedStrings = EvdeTo.LocalizedResources.Strings;

namespace EvdeTo.Views.Event.Polls;

public partial class ModeratorDraftPollPage : BaseContentPage
{
    private readonly ModeratorDraftPollViewModel _viewModel;

    public ModeratorDraftPollPage(int selectedSessionId, string selectedSessionTitle, int? pollId) : base(false)
    {

#if !WINDOWS

		try
		{
			InitializeComponent();
			_viewModel = new ModeratorDraftPollViewModel(selectedSessionId, selectedSessionTitle, pollId);
			_viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
			BindingContext = _viewModel;
		}
		catch (Exception ex)
		{
			ex.LogException();
		}
#endif
    }

    private async void AddOptions_Clicked(object sender, EventArgs e)
	{
		try
		{
			string newOption = await DisplayPromptAsync(LocalizedStrings.AddOption, string.Empty, "OK", "Cancel");
			if (string.IsNullOrWhiteSpace(newOption))
			{
				return;
			}

			newOption = newOption.Trim();

            if (_viewModel.AnswerOptions!= null && _viewModel.AnswerOptions.Any(o => o.Equals(newOption, StringComparison.CurrentCultureIgnoreCase)))
            {
                await DisplayAlert(LocalizedStrings.OptionAlreadyExistsTitle, string.Format(LocalizedStrings.OptionAlreadyExistsMessage, newOption), LocalizedStrings.Ok);
                return;
            }

            _viewModel.AddOption(newOption);
		}
		catch (Exception ex)
		{
			ex.LogException();
		}
	}

	private async void DeleteOption_Tapped(object sender, EventArgs e)
	{
		try
		{
			object? parameterObject = (e as TappedEventArgs)?.Parameter;
			string? selectedOption = parameterObject as string;

			if (selectedOption == null)
			{
				return;
			}

			if(!await DisplayAlert(LocalizedStrings.DeleteOption, LocalizedStrings.DeleteOptionMessage, LocalizedStrings.Delete, LocalizedStrings.Cancel))
			{
				return;
			}

			_viewModel.RemoveOption(selectedOption);
		}
		catch (Exception ex)
		{
			ex.LogException();
		}
	}

	private async void PostPoll_Tapped(object sender, EventArgs e)
	{
		try
		{
			if (!await DisplayAlert(LocalizedStrings.PostPoll, LocalizedStrings.PostPollConfirmationMessage + Environment.NewLine + Environment.NewLine + LocalizedStrings.UnsavedChangesWillBeLost, LocalizedStrings.Post, LocalizedStrings.Cancel))
			{
				return;
			}

			_viewModel.PostPoll();
		}
		catch (Exception ex)
		{
			ex.LogException();
		}
	}

	private async void DeletePoll_Tapped(object sender, EventArgs e)
	{
		try
		{
			if(!await DisplayAlert(LocalizedStrings.DeletePoll, LocalizedStrings.DeletePollMessage, LocalizedStrings.Delete, LocalizedStrings.Cancel))
			{
				return;
			}

			_viewModel.DeletePoll();
		}
		catch (Exception ex)
		{
			ex.LogException();
		}
	}

	private void SaveButton_OnClicked(object sender, EventArgs e)
	{
		try
		{
			_viewModel.SavePoll();
		}
		catch (Exception ex)
		{
			ex.LogException();
		}
	}

	private async void EditOption_Tapped(object sender, EventArgs e)
	{
		try
		{
			object? parameterObject = (e as TappedEventArgs)?.Parameter;
			string? initialValue = parameterObject as string;

			if (initialValue == null) return;

			string? newValue = await DisplayPromptAsync(LocalizedStrings.AddOption, string.Empty, "OK", "Cancel", initialValue: initialValue);
			newValue = newValue?.Trim();

			if (string.IsNullOrWhiteSpace(newValue) || string.Equals(initialValue, newValue)) return;

			if (_viewModel.AnswerOptions != null && _viewModel.AnswerOptions.Any(o => o.Equals(newValue, StringComparison.CurrentCultureIgnoreCase)))
			{
				await DisplayAlert(LocalizedStrings.OptionAlreadyExistsTitle, string.Format(LocalizedStrings.OptionAlreadyExistsMessage, newValue), LocalizedStrings.Ok);
				return;
			}

			_viewModel.ReplaceOption(initialValue, newValue);
		}
		catch (Exception ex)
		{
			ex.LogException();
		}
	}
}
