/*
 * Builds the event dashboard on top of the event-info view model. The base GetData loads the
 * selected event, the header image decides whether the banner shows, and LoadDashboardRows turns
 * the event's feature flags into menu rows. Row badges read the counts cached on
 * SelectedEventHelper. A background reload of those counts is then started, and when it ends the
 * rows are rebuilt on the main thread so the badges change.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.EventInfo;
using Jolly.Eventleaf.Api.Models.Guide;
using D = EvdeTo.Models.MenuItem.Destinations;
using MenuItem = EvdeTo.Models.MenuItem;

namespace EvdeTo.ViewModel.Event.EventDashboard;

/// <summary>
/// The dashboard: the event's header or banner, the event rating and one row per section, with
/// unread and pending counts as badges.
/// </summary>
public partial class EventDashboardViewModel : EventInfoViewModel
{
    [ObservableProperty]
    private EventInfoModel? _appearanceSettings;

    [ObservableProperty]
    private bool _showBanner;

    [ObservableProperty]
    private List<MenuItem> _dashboardRows = [];

    /// <summary>
    /// Rows are built at once from the cached counts, then again when fresh counts arrive.
    /// </summary>
    public override void GetData()
    {
        try
        {
            base.GetData();
            // Both point to the same event object. The banner shows only when a header image URL
            // is set.
            AppearanceSettings = EventDetail;
            ShowBanner = !string.IsNullOrEmpty(EventDetail?.DashboardHeaderImageUrl);
            LoadDashboardRows();

            if (EventDetail == null)
            {
                return;
            }

            // The id is copied out so the background task uses the event of this call.
            // ContinueWith runs whether the reload succeeds or throws, so the rows are rebuilt
            // either way, with fresh counts or the cached ones.
            int eventId = EventDetail.EventId;
            Task.Run(() => SelectedEventHelper.Instance.ReloadUnreadMessageAndNotificationCount(eventId))
                .ContinueWith(_ => MainThread.BeginInvokeOnMainThread(LoadDashboardRows));
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    [RelayCommand]
    private void EventInfo()
    {
        NavigationService.GoToEventInfoPage();
    }

    private void LoadDashboardRows()
    {
        try
        {
            var eventInfo = EventDetail;
            if (eventInfo == null)
            {
                return;
            }

            var helper = SelectedEventHelper.Instance;
            var rows = new List<MenuItem>();

            // Adds a row only when show is true, and alertCount becomes the row's badge, with 0
            // meaning none. The order of the calls below is the order of rows on the dashboard.
            void Add(D destination, string title, bool show = true, int alertCount = 0)
            {
                if (show)
                {
                    rows.Add(new MenuItem { Destination = destination, Title = title, AlertCount = alertCount });
                }
            }

            Add(D.Agenda, eventInfo.GetAgendaDisplayNameOrDefault());
            Add(D.Speakers, eventInfo.GetSpeakersDisplayNameOrDefault());
            Add(D.Exhibitors, eventInfo.GetExhibitorsDisplayNameOrDefault());
            // Some rows are optional. The floor plan needs a floor plan URI, attendees need the
            // list to be shown, and meetings and messages need their features on, carrying the
            // pending and unread counts.
            Add(D.EventFloorPlan, Strings.FloorPlan, !string.IsNullOrEmpty(eventInfo.ExhibitorsFloorPlanUri));
            Add(D.Sponsors, eventInfo.GetSponsorDisplayNameOrDefault());
            Add(D.Attendees, Strings.Attendees, eventInfo.ShowAttendeeList);
            Add(D.EventMeetings, Strings.Meetings, eventInfo.ShowEventMeetingsInApp, helper.PendingMeetingsCount);
            Add(D.EventMessages, Strings.Messages, eventInfo.ShowEventMessagesInApp, helper.UnreadMessagesCount);
            // Notifications always show, with the unread count as their badge.
            Add(D.EventNotifications, Strings.Notifications, alertCount: helper.UnreadNotificationsCount);
            Add(D.Posts, Strings.Posts);
            Add(D.Polls, Strings.Polls);
            Add(D.Surveys, Strings.Surveys);
            // A custom photos title replaces the default only when it is non-empty.
            Add(D.Photos, string.IsNullOrEmpty(eventInfo.PhotosDisplayName) ? Strings.Photos : eventInfo.PhotosDisplayName);
            Add(D.Contacts, Strings.Contacts);
            Add(D.AllNotes, Strings.Notes);
            Add(D.MyRegistration, Strings.MyRegistration);
            Add(D.AttendanceCertificate, Strings.AttendanceCertificates);
            Add(D.GamesAndPrizes, Strings.GamesAndPrizes, eventInfo.AreGamesEnabled);
            Add(D.EventInfo, Strings.EventInformation);
            Add(D.MoreInfo, Strings.MoreInfo, !string.IsNullOrEmpty(eventInfo.MoreInfo));
            // A new list is assigned rather than the old one changed, so the property raises its
            // change notice and the view reloads every row.
            DashboardRows = rows;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
