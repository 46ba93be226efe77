/*
 * Shows one event person's speaker details. The constructor creates a SpeakerViewModel for the
 * given id, subscribes to its error event and binds it. Data loads when the page appears, and
 * tapping a session row runs that row's own details command. Each handler logs exceptions rather
 * than letting them propagate.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Speakers;
using EvdeTo.ViewModel.Event.Sessions;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Speakers;

public partial class SpeakerPage : BaseContentPage
{
    readonly SpeakerViewModel _viewModel;

    public SpeakerPage(int eventPersonId) : base(true)
    {
        try
        {
            InitializeComponent();

            _viewModel = new SpeakerViewModel(eventPersonId);
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = _viewModel;

            // Set custom title from event settings
            var customTitle = SelectedEventHelper.Instance.EventInfo?.SpeakersDisplayName;
            // Uses the event's own label for speakers, falling back to the localized default when
            // event info is missing or the label is empty.
            Title = !string.IsNullOrEmpty(customTitle) ? customTitle : LocalizedResources.Strings.Speakers;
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
            // Runs on every appearance, not only the first, so data is fetched again each time.
            _viewModel.GetData();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    void SessionListItem_OnTapped(object? sender, EventArgs eventArgs)
    {
        try
        {
            // Taps whose parameter is not a SessionListItemViewModel are ignored by the null check
            // below.
            var item = (eventArgs as TappedEventArgs)?.Parameter as SessionListItemViewModel;
            if (item == null)
            {
                return;
            }
            item.ShowSessionDetailsCommand.Execute(null);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
