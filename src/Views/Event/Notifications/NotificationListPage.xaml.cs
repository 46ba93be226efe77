/*
 * Lists notifications. The view model loads them each time the page appears, and a tapped row is
 * passed to the view model to be marked as read. Moderators also get a toolbar item that opens the
 * send-notification page.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.Resources;
using EvdeTo.ViewModel.Event.Notifications;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Notifications;

public partial class NotificationListPage : BaseContentPage
{
    private readonly NotificationListViewModel _viewModel;

    public NotificationListPage() : base(true)
    {
        try
        {
            InitializeComponent();

            _viewModel = new NotificationListViewModel();
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = _viewModel;

            // Moderators send notifications from here.
            if (_viewModel.IsModeratorForEvent)
            {
                // The item is added only in the constructor, so moderator status is checked once,
                // when the page is created, not on later appearances.
                ToolbarItems.Add(new ToolbarItem
                {
                    Text = Strings.SendNotification,
                    Command = new Command(NavigationService.GoToSendNotificationPage),
                    IconImageSource = ToolbarHelper.GetFontImageSourceForToolBarItem(FontAwesomeGlyphs.Plus),
                    Priority = 0
                });
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    protected override async void OnAppearing()
    {
        try
        {
            base.OnAppearing();

            await _viewModel.GetData();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private async void OnNotificationTapped(object? sender, TappedEventArgs e)
    {
        try
        {
            // Only taps whose parameter is a NotificationListItemViewModel are handled; any other
            // parameter is ignored.
            if (e.Parameter is not NotificationListItemViewModel notification) return;

            await _viewModel.MarkAsRead(notification);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
