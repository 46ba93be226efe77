/*
 * Runs the event dashboard page: it binds a new view model, refreshes its data each time the page
 * appears, and maps each tapped menu row to a navigation call. On the first load for the selected
 * event, it also shows the event's welcome image as a popup for a fixed time. The shared
 * SelectedEventHelper.Instance holds the event info and the flag that stops the welcome image from
 * showing more than once.
 */
namespace EvdeTo.Views.Event.Dashboard;

using System;
using System.Threading.Tasks;
using Helpers.Extensions;
using Helpers;
using LocalizedResources;
using Microsoft.Maui.Devices;
using Mopups.Pages;
using Models;
using Mopups.Services;
using ViewModel.Event.EventDashboard;
using WelcomePage;
using Views.Shared;

public partial class DashboardPage : BaseContentPage
{
	/// <summary>
	/// Created in the constructor and used as the BindingContext; its IsBusy flag is raised around
	/// each navigation.
	/// </summary>
	private readonly EventDashboardViewModel _viewModel;
	/// <summary>
	/// In milliseconds, because Task.Delay takes milliseconds; 5000 keeps the welcome popup open
	/// for 5 seconds.
	/// </summary>
	private const int WelcomeImageDisplayPeriod = 5000;
	
	public DashboardPage() : base(false)
	{
		InitializeComponent();

		// Only on Windows is the navigation bar hidden; other platforms keep the default.
		if(DeviceInfo.Platform == DevicePlatform.WinUI)
			NavigationPage.SetHasNavigationBar(this, false);

		_viewModel = new EventDashboardViewModel();
		_viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
		BindingContext = _viewModel;

		// The welcome image check waits for Loaded rather than running in the constructor.
		Loaded += OnLoaded;
	}

	private void OnLoaded(object sender, EventArgs e)
	{

		// Returns early unless all three hold: the event enables the welcome image, it has an
		// image URI, and the image has not been shown yet.
		if (!SelectedEventHelper.Instance.EventInfo.GuideAppShowWelcomeImage ||
		    string.IsNullOrEmpty(SelectedEventHelper.Instance.EventInfo.GuideAppWelcomeImageUri) ||
		    SelectedEventHelper.Instance.HasWelcomeImageBeenShown) return;
		
		// The flag is set before the popup is dispatched, so a later Loaded skips the popup even
		// while the first one is still pending.
		SelectedEventHelper.Instance.HasWelcomeImageBeenShown = true;
		ShowEventWelcomeImage();
	}

	protected override void OnAppearing()
	{
		try
		{
			base.OnAppearing();
			// Runs on every appearance, including when returning from pages opened by
			// GoToSelectedPage; any error is logged and not rethrown.
			_viewModel.GetData();
		}
		catch (Exception ex)
		{
			ex.LogException();
		}
	}

	/// <summary>
	/// This is an async void handler that nothing awaits, so every exception must be caught and
	/// logged here.
	/// </summary>
	private async void DashboardRow_OnTapped(object sender, EventArgs eventArgs)
	{
		try
		{
			// Only a tap whose parameter is a MenuItem navigates; a missing parameter or one of
			// another type is ignored.
			if ((eventArgs as Microsoft.Maui.Controls.TappedEventArgs)?.Parameter is not MenuItem menuItem)
				return;

			await GoToSelectedPage(menuItem.Destination);
		}
		catch (Exception ex)
		{
			ex.LogException();
		}
	}

	private async Task GoToSelectedPage(MenuItem.Destinations destination)
	{
		try
		{
			// The finally block resets IsBusy even after an error or an unknown destination.
			_viewModel.IsBusy = true;

			switch (destination)
			{
				case MenuItem.Destinations.Agenda:
					NavigationService.GoToEventAgendaPage();
					break;
				case MenuItem.Destinations.Speakers:
					NavigationService.GoToEventSpeakerListPage();
					break;
				case MenuItem.Destinations.Exhibitors:
					NavigationService.GoToEventExhibitorListPage();
					break;
				case MenuItem.Destinations.Sponsors:
					NavigationService.GoToEventSponsorListPage();
					break;
				case MenuItem.Destinations.Polls:
					// Moderators of the event go on to the post-poll page; everyone else goes to
					// the polls page.
					NavigationService.GoToPollSessionSelectionPage(SelectedEventHelper.Instance.IsModeratorForEvent
						? NavigationService.PollSessionSelectionNextPage.PostPollPage
						: NavigationService.PollSessionSelectionNextPage.PollsPage);
					break;
				case MenuItem.Destinations.Photos:
					NavigationService.GoToEventPhotosPage();
					break;
				case MenuItem.Destinations.Posts:
					NavigationService.GoToEventPostListPage();
					break;
				case MenuItem.Destinations.AttendanceCertificate:
					NavigationService.GoToAttendanceCertificateListPage();
					break;
				case MenuItem.Destinations.Attendees:
					NavigationService.GoToEventAttendeeListPage();
					break;
				case MenuItem.Destinations.Surveys:
					NavigationService.GoToSurveyListPage();
					break;
				case MenuItem.Destinations.EventInfo:
					NavigationService.GoToEventInfoPage();
					break;
				case MenuItem.Destinations.Contacts:
					// Contacts is the only destination whose navigation is awaited before IsBusy
					// is cleared.
					await NavigationService.GoToContactListPage();
					break;
				case MenuItem.Destinations.EventFloorPlan:
					NavigationService.GoToEventFloorPlanPage();
					break;
				case MenuItem.Destinations.GamesAndPrizes:
					NavigationService.GoToGamesAndPrizesPage();
					break;
				case MenuItem.Destinations.MyRegistration:
					NavigationService.MyRegistrationDetails();
					break;
				case MenuItem.Destinations.EventMeetings:
					NavigationService.GoToEventMeetingsListPage();
					break;
				case MenuItem.Destinations.EventMessages:
					NavigationService.GoToEventConversationListPage();
					break;
				case MenuItem.Destinations.EventNotifications:
					NavigationService.GoToEventNotificationListPage();
					break;
				case MenuItem.Destinations.SearchEvents:
					NavigationService.GoToSearchEventsPage();
					break;
				case MenuItem.Destinations.Profile:
					NavigationService.GoToProfile();
					break;
				case MenuItem.Destinations.MyEvents:
					NavigationService.GoToMyEventsPage();
					break;
				case MenuItem.Destinations.Settings:
					NavigationService.GoToSettingsPage();
					break;
				case MenuItem.Destinations.SignIn:
					NavigationService.GoToLogInEmailPage(null);
					break;
				case MenuItem.Destinations.SignOut:
					NavigationService.LogOutAndGoToLogInEmailPage();
					break;
				case MenuItem.Destinations.AllNotes:
					NavigationService.GoToNotesSummaryPage();
					break;
				case MenuItem.Destinations.MoreInfo:
					NavigationService.GoToMoreInfoPage();
					break;
				case MenuItem.Destinations.ReloadEvent:
					NavigationService.ReloadEvent();
					break;
				default:
					// An unlisted destination throws; the catch below logs it, so the tap has no
					// visible effect.
					throw new ArgumentOutOfRangeException();
			}
		}
		catch (Exception ex)
		{
			ex.LogException();
		}
		finally
		{
			_viewModel.IsBusy = false;
		}
	}

	private static void ShowEventWelcomeImage()
	{
		try
		{
			// The dispatch is not awaited, so this catch only covers scheduling; LaunchPopup
			// handles its own errors.
			App.AppDispatcher.DispatchAsync(async () => await LaunchPopup());
		}
		catch (Exception ex)
		{
			ex.LogException();
		}
	}

	private static async Task LaunchPopup()
	{
		try
		{
			// The popup page binds directly to the current event info.
			var page = new WelcomeImagePage()
			{
				BindingContext = SelectedEventHelper.Instance.EventInfo
			};
			await NavigationService.PopupNavigation.PushAsync(page, true);
			await Task.Delay(WelcomeImageDisplayPeriod);
			// Runs after WelcomeImageDisplayPeriod has elapsed and closes the popup pushed above.
			await NavigationService.PopupNavigation.PopAsync(true);
		}
		catch (Exception ex)
		{
			ex.LogException();
		}
	}
}
