/*
 * Code-behind for a speaker list page. The constructor creates a SpeakerListViewModel, binds it,
 * and titles the page from the selected event's speakers name or a localized fallback. Tap
 * handlers flip the view model's search-bar and favorite-filter flags, and toggle one speaker's
 * favorite both on its row and through the view model. Data loads only on an appearance where the
 * view model is not yet loaded. Each handler logs and swallows exceptions.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Speakers;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Speakers;

public partial class SpeakerListPage : BaseContentPage
{
    readonly SpeakerListViewModel _viewModel;

    public SpeakerListPage()
        : base(true)
    {
        try
        {
            InitializeComponent();


            _viewModel = new SpeakerListViewModel();
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = _viewModel;

            // Strings.Speakers is used when the event info is null or its speakers name is null or
            // empty.
            Title = SelectedEventHelper.Instance.EventInfo?.SpeakersDisplayName is string speakersDisplayName && !string.IsNullOrEmpty(speakersDisplayName)
                    ? speakersDisplayName
                    : Strings.Speakers;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    void OnShowSearchBarIconTapped(object sender, EventArgs args)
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

    void OnFavoriteFilterIconTapped(object sender, EventArgs args)
    {
        try
        {
            _viewModel.IsFavoriteFilterApplied = !_viewModel.IsFavoriteFilterApplied;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    void OnFavoriteTappedCommand(object sender, EventArgs e)
    {
        try
        {
            // Taps whose sender is not an ImageButton, or whose parameter is not a speaker
            // summary, are ignored.
            if (sender is not ImageButton tappedObject)
            {
                return;
            }

            if (tappedObject.CommandParameter is not EventSpeakerSummaryViewModel commandParameter)
            {
                return;
            }

            // The row's flag is set before the view model call so the icon updates at once; a
            // favorite speaker becomes false, and false is passed on.
            var isFavorite = !commandParameter.IsFavorite;
            commandParameter.IsFavorite = isFavorite;

            _viewModel.ToggleSpeakerIsFavorite(commandParameter.EventSpeakerId, isFavorite);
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

            // IsLoaded stops a return to this page from fetching the data again.
            if (!_viewModel.IsLoaded)
            {
                _viewModel.GetData();
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
