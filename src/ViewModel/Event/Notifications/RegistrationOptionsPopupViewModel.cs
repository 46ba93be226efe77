/*
 * Fetches the event's registration options and marks an option as selected when its id matches one
 * in the list passed to the constructor. It keeps a filtered copy for the search box. Each load
 * and each change of FilterText rebuild FilteredRegistrationOptionList from
 * RegistrationOptionList. Apply raises OnApply and then NeedToClose, while Close raises only
 * NeedToClose.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;

namespace EvdeTo.ViewModel.Event.Notifications;

/// <summary>
/// The event's registration options to send a notification to; the options chosen before stay
/// selected when the popup opens again.
/// </summary>
public partial class RegistrationOptionsPopupViewModel : BaseViewModel
{
    /// <summary>
    /// Holds the caller's list by reference. GetData only reads it, so changes the caller makes to
    /// it are seen on the next load.
    /// </summary>
    private readonly List<RegistrationOptionViewModel> _selectedRegistrationOptions = [];

    [ObservableProperty] private string? _filterText;
    [ObservableProperty] private ObservableCollection<RegistrationOptionViewModel> _registrationOptionList = [];
    [ObservableProperty] private ObservableCollection<RegistrationOptionViewModel> _filteredRegistrationOptionList = [];

    public event Action? OnApply;
    public event Action? OnClear;
    public event Action? NeedToClose;

    public RegistrationOptionsPopupViewModel() { }

    public RegistrationOptionsPopupViewModel(List<RegistrationOptionViewModel> selectedRegistrationOptions)
    {
        _selectedRegistrationOptions = selectedRegistrationOptions;
    }

    /// <summary>
    /// Because this is async void, callers can't await it; exceptions are logged here.
    /// </summary>
    public async void GetData()
    {
        if (IsBusy) return;
        try
        {
            IsBusy = true;

            var result = await Task.Run(GuideApiClient.GetEventRegistrationOptions);
            if (result?.ResultCode != ResultCodes.Success || result.Data == null)
            {
                GeneralErrorApiResultHandle(result?.ResultCode);
                return;
            }

            var options = ConvertModelHelper.ConvertApiRegistrationOptionListToViewModels(result.Data);
            // Matching compares RegistrationOptionId rather than object identity. For example, if
            // the selection holds id 7 and the fetch returns ids 5 and 7, only 7 becomes selected.
            foreach (var option in options)
                option.IsSelected = _selectedRegistrationOptions.Any(r => r.RegistrationOptionId == option.RegistrationOptionId);
            RegistrationOptionList = options;
            // Re-applies the filter so text typed before the load finished still narrows the new
            // list.
            ApplyFilter();
            IsLoaded = true;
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
    private void Apply()
    {
        OnApply?.Invoke();
        NeedToClose?.Invoke();
    }

    [RelayCommand]
    private void Close() => NeedToClose?.Invoke();

    partial void OnFilterTextChanged(string? value) => ApplyFilter();

    private void ApplyFilter()
    {
        // A null or empty filter keeps every option. Otherwise an option stays when its title or
        // group title contains the text, ignoring case under the current culture; a null title or
        // group title counts as no match. For example, "vip" keeps "VIP Pass" and a group "Vip
        // Extras".
        FilteredRegistrationOptionList = new(RegistrationOptionList.Where(r => string.IsNullOrEmpty(FilterText)
            || (r.Title?.Contains(FilterText, StringComparison.CurrentCultureIgnoreCase) ?? false)
            || (r.RegistrationOptionGroupTitle?.Contains(FilterText, StringComparison.CurrentCultureIgnoreCase) ?? false)));
    }
}
