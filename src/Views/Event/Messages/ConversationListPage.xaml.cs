/*
 * Shows the user's conversation list through a view model that this page creates, sets as its
 * binding context and listens to for error messages. Data is requested each time the page appears,
 * and the view model's conversation-list timer is stopped when the page disappears. Tapping an
 * existing conversation and picking an attendee in a popup both open a conversation by email
 * through the same static view-model call. Each handler logs and swallows its exceptions.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Messages;
using EvdeTo.Views.Event.Dashboard;
using EvdeTo.Views.Event.Shared;
using Microsoft.Maui.Controls.Xaml;

namespace EvdeTo.Views.Event.Messages;


public partial class ConversationListPage
{
    /// <summary>
    /// Stays null if the constructor throws before assignment, so later calls on it fail inside
    /// their try blocks and are only logged.
    /// </summary>
    private readonly ConversationListViewModel _viewModel;
    
    public ConversationListPage() : base(true)
    {
        try
        {
            InitializeComponent();

            _viewModel = new ConversationListViewModel();
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            
            BindingContext = _viewModel;
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    protected override void OnAppearing()
    {
        try
        {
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
            // The timer is stopped before the base call, so it is halted even if the base handler
            // throws.
            _viewModel.StopConversationListTimer();
            
            base.OnDisappearing();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    private void OnConversationTapped(object sender, EventArgs eventArgs)
    {
        try
        {
            // Taps whose parameter is not a conversation summary are ignored without logging.
            if (eventArgs is not TappedEventArgs { Parameter: UserConversationSummaryViewModel item })
            {
                return;
            }

            ConversationListViewModel.GoToConversation(item.RecipientEmail);
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }
    
    private async void OnAddNewConversationIconTapped(object sender, EventArgs e)
    {
        try
        {
            AttendeeSelectionPopupPage attendeeSelectionPopupPage = new()
            {
                OnAttendeeSelected = attendeeListItemViewModel =>
                {
                    // A chosen attendee's email opens the conversation the same way as tapping an
                    // existing one.
                    ConversationListViewModel.GoToConversation(attendeeListItemViewModel.Email);
                }
            };
                
            await NavigationService.PopupNavigation.PushAsync(attendeeSelectionPopupPage, true);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }
    
    private void OnAddNewConversationIconDisabledTapped(object sender, EventArgs e)
    {
        try
        {
            // The alert is not awaited, so this handler returns at once.
            DisplayAlert(Strings.EventEndedTitle, Strings.EventEndedMessagesDescription, Strings.Ok);
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }
}
