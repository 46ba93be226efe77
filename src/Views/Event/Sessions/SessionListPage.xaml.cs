/*
 * Code-behind for a page listing event sessions, backed by a SessionListViewModel that the
 * constructor creates and sets as binding context. The view model drives the page through events:
 * it raises error messages, requests a scroll to a session, and asks for the filter popup, whose
 * apply and clear callbacks hand the chosen filters back to it. The popup handler is attached in
 * OnAppearing and detached in OnDisappearing. Data loads on appearance only while the view model
 * reports it isn't loaded. Each handler logs exceptions rather than letting them escape.
 */
using EvdeTo.ViewModel.Event.Sessions;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.Views.Shared;
using Mopups.Services;
using EvdeTo.LocalizedResources;
using EvdeTo.Converters;

namespace EvdeTo.Views.Event.Sessions;

public partial class SessionListPage : BaseContentPage
{
    private readonly SessionListViewModel _viewModel;

    public SessionListPage() : base(true)
    {
        try
        {
            InitializeComponent();
            _viewModel = new SessionListViewModel();
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            _viewModel.ScrollToSelectedSessionEvent += ScrollToSelectedSession;
            BindingContext = _viewModel;

            // With no event info or an empty display name, the title falls back to the localized
            // Agenda string.
            var title = SelectedEventHelper.Instance.EventInfo?.AgendaDisplayName;
            Title = !string.IsNullOrEmpty(title) ? title : Strings.Agenda;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void ScrollToSelectedSession()
    {
        try
        {
            // The dispatched work is not awaited, so this try block covers only queuing it, not
            // the scrolling itself.
            this.Dispatcher.DispatchAsync(async () =>
            {
                if (_viewModel.SessionListForSelectedDate == null || _viewModel.SessionListForSelectedDate.Count < 1)
                    return;

                await Task.Delay(10);
                // The first session is the default target; the loop below overwrites it with every
                // live session, so the last live one wins. With A, B live and C live, it scrolls
                // to C; with none live, to A.
                var sessionToScrollTo = _viewModel.SessionListForSelectedDate.FirstOrDefault();
                var converter = new IsSessionLiveConverter();

                foreach (var session in _viewModel.SessionListForSelectedDate)
                {
                    var isSessionLive = converter.Convert(session, typeof(SessionListItemViewModel), null, System.Globalization.CultureInfo.CurrentCulture);
                    if (isSessionLive is bool isLive && isLive)
                    {
                        sessionToScrollTo = session;
                    }
                }

                ListViewDaySessions.ScrollTo(sessionToScrollTo, position: ScrollToPosition.MakeVisible, animate: true);
            });
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    protected override void OnAppearing()
    {
        try
        {
            base.OnAppearing();
            // Pairing this subscription with the removal in OnDisappearing keeps one handler per
            // appearance; without it, each return to the page would add another and open the popup
            // repeatedly.
            _viewModel.NeedToOpenFilterPopup += NeedToOpenFilterPopup;
            // Later appearances reuse the loaded data instead of fetching again.
            if (!_viewModel.IsLoaded)
                _viewModel.GetData(true);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    protected override void OnDisappearing()
    {
        try
        {
            base.OnDisappearing();
            _viewModel.NeedToOpenFilterPopup -= NeedToOpenFilterPopup;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private async void NeedToOpenFilterPopup(SessionTypes sessionTypeFilter, FavoriteTypes favoriteTypeFilter, string tagFilter)
    {
        try
        {
            // The popup starts from the current filters and reports the user's choice through
            // these callbacks.
            var filterPopup = new SessionsFilterPopupPage(sessionTypeFilter, favoriteTypeFilter, tagFilter)
            {
                OnApply = (sessionType, favoriteType, tag) =>
                {
                    _viewModel.ApplyPopupFilter(sessionType, favoriteType, tag);
                },
                OnClear = () =>
                {
                    _viewModel.ClearPopupFilter();
                }
            };

            await NavigationService.PopupNavigation.PushAsync(filterPopup);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void OnShowSearchBarIconTapped(object sender, EventArgs args)
    {
        try
        {
            _viewModel.ShowSearchBar = !_viewModel.ShowSearchBar;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void OnFavoriteTappedCommand(object sender, EventArgs e)
    {
        try
        {
            if (sender is not ImageButton button)
                return;

            if (button.CommandParameter is not SessionListItemViewModel session)
                return;

            // The item is flipped locally first so the bound icon updates, then the view model
            // receives the new value; a session that was not a favorite sends true.
            var isActivityFavorite = !session.IsFavorite;
            session.IsFavorite = isActivityFavorite;
            _viewModel.ToggleSessionIsFavorite(session.EventSessionId, isActivityFavorite);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void ResetSearchTimer(object sender, EventArgs e)
    {
        try
        {
            _viewModel.ResetSearchTimer();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
