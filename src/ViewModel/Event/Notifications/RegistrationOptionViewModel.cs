/*
 * Wraps one registration option from the API for selection lists, copying its id, group id, name
 * and group name into bindable properties; a null model leaves every property at its default.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Notifications;

public partial class RegistrationOptionViewModel : BaseViewModel
{
	/// <summary>
	/// Neither constructor sets this, so every option starts unselected.
	/// </summary>
	[ObservableProperty]
	private bool isSelected;

	[ObservableProperty]
	private string title;

	[ObservableProperty]
	private string registrationOptionGroupTitle;

	public int RegistrationOptionId { get; set; }

	public int RegistrationOptionGroupId { get; set; }

	public RegistrationOptionViewModel() { }

	public RegistrationOptionViewModel(RegistrationOptionModel apiRegistrationOption)
	{
		try
		{
			if (apiRegistrationOption == null)
			{
				return;
			}
			RegistrationOptionGroupId = apiRegistrationOption.RegistrationOptionGroupId;
			RegistrationOptionId = apiRegistrationOption.RegistrationOptionId;
			RegistrationOptionGroupTitle = apiRegistrationOption.RegistrationOptionGroupName;
			Title = apiRegistrationOption.RegistrationOptionName;

		}
		catch (Exception ex)
		{
			ex.LogException();
		}
	}
}
