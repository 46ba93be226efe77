/*
 * Shows a popup over a semi-transparent overlay where the user toggles registration options, and
 * relays the view model's apply, clear and close signals to the page's own callbacks. Handlers are
 * attached in OnAppearing and detached in OnDisappearing, so each appearance adds exactly one
 * subscription. OnApply receives only the options whose IsSelected flag is set at that moment.
 */
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Maui.Core.Extensions;
using EvdeTo.Converters;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Notifications;
using Mopups.Interfaces;
using Mopups.Pages;

namespace EvdeTo.Views.Event.Notifications;

public partial class RegistrationOptionPopupPage : PopupPage
{
    public delegate void OnApplyDelegate(List<RegistrationOptionViewModel> selectedRegistrationOptions);
    public OnApplyDelegate OnApply;
    public Action OnClear;

    private readonly RegistrationOptionsPopupViewModel _viewModel;

    public RegistrationOptionPopupPage(List<RegistrationOptionViewModel> selectedRegistrationOptions)
    {
        InitializeComponent();
        _viewModel = new(selectedRegistrationOptions);

        BindingContext = _viewModel;

        // Set color for overlay
        BackgroundColor = new Color(0, 0, 0, 0.5f); // Semi-transparent black overlay
    }

    protected override void OnAppearing()
    {
        try
        {
            base.OnAppearing();

            // Handlers are attached before GetData, so any signal raised while loading already
            // reaches the page.
            _viewModel.OnApply += ViewModelOnApply;
            _viewModel.OnClear += ViewModelOnClear;
            _viewModel.NeedToClose += ViewModelNeedToClose;
            _viewModel.GetData();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    protected override void OnDisappearing()
    {
        try
        {
            base.OnDisappearing(); // We need it here.

            _viewModel.OnApply -= ViewModelOnApply;
            _viewModel.OnClear -= ViewModelOnClear;
            _viewModel.NeedToClose -= ViewModelNeedToClose;
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    /// <summary>
    /// This is async void, so the catch is the only place a failed pop can be handled; nothing
    /// awaits this method.
    /// </summary>
    private async void ViewModelNeedToClose()
    {
        try
        {
            await NavigationService.PopupNavigation.PopAsync();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    private void ViewModelOnApply()
    {
        try
        {
            // The selected subset is rebuilt on every apply; if nothing is selected, callers get
            // an empty list rather than null.
            OnApply?.Invoke(_viewModel.RegistrationOptionList.Where(r => r.IsSelected).ToList());
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    private void ViewModelOnClear()
    {
        try
        {
            OnClear?.Invoke();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    private void OnIncludeButtonTapped(object sender, EventArgs e)
    {
        try
        {
            // Taps from anything that is not a button, or whose CommandParameter is not an option,
            // are ignored silently.
            if (sender is not Button button)
                return;

            if (button.CommandParameter is not RegistrationOptionViewModel itemButtonData)
                return;

            // Flips the flag on the shared option instance, so the selection is held in the option
            // objects themselves.
            itemButtonData.IsSelected = !itemButtonData.IsSelected;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
