/*
 * Shows a popup of attendees loaded by a view model it creates itself, and hands the tapped
 * attendee to a callback the caller assigns before the popup closes. The constructor routes the
 * view model's error event to an alert. Data is fetched on the first appearance, and later
 * appearances skip the fetch once the view model reports it is loaded. The constructor and each
 * handler log exceptions instead of letting them escape.
 */
using EvdeTo.Controls;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.AttendeeList;
using EvdeTo.ViewModel.Event.Shared;
using Microsoft.Maui.Controls.Shapes;
using Mopups.Animations;
using Mopups.Enums;
using Mopups.Pages;

namespace EvdeTo.Views.Event.Shared;

public partial class AttendeeSelectionPopupPage : PopupPage
{
    public delegate void OnAttendeeSelectedDelegate(AttendeeListItemViewModel attendeeEmail);

    private readonly AttendeeSelectionPopupViewModel _attendeeSelectionPopupViewModel;

    public AttendeeSelectionPopupPage()
    {
        try
        {
            InitializeComponent();

            _attendeeSelectionPopupViewModel = new AttendeeSelectionPopupViewModel();
            _attendeeSelectionPopupViewModel.ShowErrorMessageEvent += OnShowErrorMessage;

            // Half-transparent black dims the page behind the popup.
            BackgroundColor = new Color(0, 0, 0, 0.5f);
            BindingContext = _attendeeSelectionPopupViewModel;
            BackgroundColor = new Color(0, 0, 0, 0.5f);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    public OnAttendeeSelectedDelegate OnAttendeeSelected { get; set; }

    private void OnShowErrorMessage(object sender, AlertEventArgs e)
    {
        // Dispatching puts the alert on the UI thread, whichever thread raised the event.
        App.AppDispatcher.Dispatch(() =>
        {
            try
            {
                DisplayAlert(e.Title, e.Message, LocalizedResources.Strings.Ok);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        });
    }

    protected override void OnAppearing()
    {
        try
        {
            base.OnAppearing();

            // The view model's flag stops a reappearing popup from fetching again.
            if (!_attendeeSelectionPopupViewModel.IsLoaded)
            {
                _attendeeSelectionPopupViewModel.GetData();
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private async void OnItemTapped(object sender, EventArgs eventArgs)
    {
        try
        {
            // A tap whose parameter is not an attendee item returns early and leaves the popup
            // open.
            if ((eventArgs as TappedEventArgs)?.Parameter is not AttendeeListItemViewModel
                selectedAttendeeListItemViewModel)
                return;

            // The callback runs before the pop, while the popup is still on the stack; with no
            // callback assigned, the tap only closes the popup.
            OnAttendeeSelected?.Invoke(selectedAttendeeListItemViewModel);

            await NavigationService.PopupNavigation.PopAsync(true);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }


    private async void OnCloseButtonTapped(object sender, EventArgs e)
    {
        try
        {
            // Closing here never invokes the selection callback.
            await NavigationService.PopupNavigation.PopAsync(true);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
