/*
 * Exposes each SessionViewModel property that SessionPage binds to as a pair of static accessors.
 * A getter returns the value with a success flag, and a setter writes the value back into the view
 * model. Alongside these, the `object` getters return the source object that a binding reads from,
 * which is usually the view model itself. Two kinds of property have a getter but no setter, so
 * values flow only from the view model to the view: commands and visibility flags such as
 * ShowPollsButton. Several properties have two accessor pairs, and both pairs read and write the
 * same view-model member.
 */
using CommunityToolkit.Mvvm.Input;
using EvdeTo.ViewModel.Event.Sessions;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Sessions;

public partial class SessionPage : BaseContentPage
{
	#region Private property bindings

	/// <summary>
	/// The parameter is already typed SessionViewModel, so the `is` test fails only when obj is
	/// null. In that case `default` yields (false, false), and the false success flag marks the
	/// read as failed rather than as a real false value.
	/// </summary>
	private static (bool value, bool success) GetIsLoaded(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.IsLoaded, true) : default;

	/// <summary>
	/// A null view model makes the write a silent no-op, so pushing a value into an unbound page
	/// neither throws nor stores anything.
	/// </summary>
	private static void SetIsLoaded(SessionViewModel obj, bool value) { if (obj is SessionViewModel x) x.IsLoaded = value; }

	/// <summary>
	/// Returns the view model itself as the source object for this target, not one of its
	/// properties.
	/// </summary>
	private static object GetCheckInButtonInnerContent(SessionViewModel obj) => obj;

	/// <summary>
	/// For a null obj this returns (null, false), because `default` of a (string, bool) tuple
	/// leaves the string null.
	/// </summary>
	private static (string value, bool success) GetTitle(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.Title, true) : default;

	private static void SetTitle(SessionViewModel obj, string value) { if (obj is SessionViewModel x) x.Title = value; }

	private static object GetBottomContainerInContent(SessionViewModel obj) => obj;

	/// <summary>
	/// Commands have getters only: the view reads ToggleFavoriteCommand but never replaces it
	/// through this file.
	/// </summary>
	private static (IRelayCommand value, bool success) GetToggleFavoriteCommand(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.ToggleFavoriteCommand, true) : default;

	private static object GetFavoriteButtonInnerContent(SessionViewModel obj) => obj;

	private static (bool value, bool success) GetIsFavorite(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.IsFavorite, true) : default;

	private static void SetIsFavorite(SessionViewModel obj, bool value) { if (obj is SessionViewModel x) x.IsFavorite = value; }

	private static object GetMobileTapSummaryContent(SessionViewModel obj) => obj;

	/// <summary>
	/// Reads the same SessionDateTimeSummaryString as GetSessionDateTimeSummaryString below, so the
	/// mobile and non-mobile targets always show identical text.
	/// </summary>
	private static (string value, bool success) GetSessionDateTimeSummaryStringMobile(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.SessionDateTimeSummaryString, true) : default;

	private static object GetBottomMobileTapSummaryContent(SessionViewModel obj) => obj;

	private static (string value, bool success) GetSessionDateTimeSummaryString(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.SessionDateTimeSummaryString, true) : default;

	private static object GetMobileTapSummaryContent2(SessionViewModel obj) => obj;

	/// <summary>
	/// GetLocationMobile and GetLocation read the same Location, and both setters write it. A
	/// change made through either pair is therefore seen by both.
	/// </summary>
	private static (string value, bool success) GetLocationMobile(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.Location, true) : default;

	private static void SetLocationMobile(SessionViewModel obj, string value) { if (obj is SessionViewModel x) x.Location = value; }

	private static object GetBottomMobileTapSummaryContent2(SessionViewModel obj) => obj;

	private static (string value, bool success) GetLocation(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.Location, true) : default;

	private static void SetLocation(SessionViewModel obj, string value) { if (obj is SessionViewModel x) x.Location = value; }

	private static object GetCheckInButtonInnerContent2(SessionViewModel obj) => obj;

	/// <summary>
	/// IsCheckedIn is read and written here. The separate ShowCheckInButton and ShowCheckOutButton
	/// flags below are their own properties and are not derived in this file.
	/// </summary>
	private static (bool value, bool success) GetIsCheckedIn(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.IsCheckedIn, true) : default;

	private static void SetIsCheckedIn(SessionViewModel obj, bool value) { if (obj is SessionViewModel x) x.IsCheckedIn = value; }

	private static object GetCheckInButtonInnerContent3(SessionViewModel obj) => obj;

	private static (bool value, bool success) GetShowCheckInButton(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.ShowCheckInButton, true) : default;

	private static void SetShowCheckInButton(SessionViewModel obj, bool value) { if (obj is SessionViewModel x) x.ShowCheckInButton = value; }

	private static object GetCheckOutButtonInnerContent(SessionViewModel obj) => obj;

	private static (bool value, bool success) GetShowCheckOutButton(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.ShowCheckOutButton, true) : default;

	private static void SetShowCheckOutButton(SessionViewModel obj, bool value) { if (obj is SessionViewModel x) x.ShowCheckOutButton = value; }

	private static object GetPollsButtonInnerContent(SessionViewModel obj) => obj;

	/// <summary>
	/// Visibility flags such as ShowPollsButton have no setter, so the view can only read them.
	/// </summary>
	private static (bool value, bool success) GetShowPollsButton(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.ShowPollsButton, true) : default;

	private static object GetPollsButtonInnerContent2(SessionViewModel obj) => obj;

	private static (IRelayCommand value, bool success) GetPollsCommand(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.PollsCommand, true) : default;

	private static object GetQAndAButtonInnerContent(SessionViewModel obj) => obj;

	private static (bool value, bool success) GetShowQAndAButton(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.ShowQAndAButton, true) : default;

	private static object GetQAndAButtonInnerContent2(SessionViewModel obj) => obj;

	private static (IRelayCommand value, bool success) GetQAndACommand(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.QAndACommand, true) : default;

	private static object GetFeedbackButtonInnerContent(SessionViewModel obj) => obj;

	private static (bool value, bool success) GetShowFeedbackButton(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.ShowFeedbackButton, true) : default;

	private static object GetFeedbackButtonInnerContent2(SessionViewModel obj) => obj;

	/// <summary>
	/// FeedbackCommand is typed IAsyncRelayCommand, not IRelayCommand like the Polls, QAndA and
	/// Notes commands. Changing the view-model type requires changing this tuple type too.
	/// </summary>
	private static (IAsyncRelayCommand value, bool success) GetFeedbackCommand(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.FeedbackCommand, true) : default;

	private static object GetNotesButtonInnerContent(SessionViewModel obj) => obj;

	private static (bool value, bool success) GetShowNotesButton(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.ShowNotesButton, true) : default;

	private static object GetNotesButtonInnerContent2(SessionViewModel obj) => obj;

	private static (IRelayCommand value, bool success) GetNotesCommand(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.NotesCommand, true) : default;

	private static object GetButtonsInnerContent2(SessionViewModel obj) => obj;

	private static (string value, bool success) GetSessionNotesCaption(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.SessionNotesCaption, true) : default;

	private static void SetSessionNotesCaption(SessionViewModel obj, string value) { if (obj is SessionViewModel x) x.SessionNotesCaption = value; }

	private static object GetCheckOutButtonInnerContent2(SessionViewModel obj) => obj;

	private static (bool value, bool success) GetShowAttendeeNotAllowed(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.ShowAttendeeNotAllowed, true) : default;

	private static void SetShowAttendeeNotAllowed(SessionViewModel obj, bool value) { if (obj is SessionViewModel x) x.ShowAttendeeNotAllowed = value; }

	private static object GetAttendeeNotAllowedContent(SessionViewModel obj) => obj;

	/// <summary>
	/// Returns (obj, true) without the null test, so success is reported as true even when obj is
	/// null. This differs from the property getters, which report false in that case.
	/// </summary>
	private static (SessionViewModel value, bool success) GetAttendeeNotAllowedContent2(SessionViewModel obj) => (obj, true);

	private static (bool value, bool success) GetShowRegistrationRequired(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.ShowRegistrationRequired, true) : default;

	private static void SetShowRegistrationRequired(SessionViewModel obj, bool value) { if (obj is SessionViewModel x) x.ShowRegistrationRequired = value; }

	private static object GetRegistrationRequiredContent(SessionViewModel obj) => obj;

	private static (SessionViewModel value, bool success) GetRegistrationRequiredContent2(SessionViewModel obj) => (obj, true);

	private static (bool value, bool success) GetShowVirtualSessionJoinButton(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.ShowVirtualSessionJoinButton, true) : default;

	private static void SetShowVirtualSessionJoinButton(SessionViewModel obj, bool value) { if (obj is SessionViewModel x) x.ShowVirtualSessionJoinButton = value; }

	private static object GetVirtualSessionJoinButtonContent(SessionViewModel obj) => obj;

	private static (SessionViewModel value, bool success) GetVirtualSessionJoinButtonContent2(SessionViewModel obj) => (obj, true);

	/// <summary>
	/// GetVirtualSessionJoinInstructionsLabelText and the "2" pair below both target
	/// VirtualSessionJoinInstructions, so their reads and writes are interchangeable.
	/// </summary>
	private static (string value, bool success) GetVirtualSessionJoinInstructionsLabelText(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.VirtualSessionJoinInstructions, true) : default;

	private static void SetVirtualSessionJoinInstructionsLabelText(SessionViewModel obj, string value) { if (obj is SessionViewModel x) x.VirtualSessionJoinInstructions = value; }

	private static object GetVirtualSessionJoinButtonContent3(SessionViewModel obj) => obj;

	private static (string value, bool success) GetVirtualSessionJoinInstructionsLabelText2(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.VirtualSessionJoinInstructions, true) : default;

	private static void SetVirtualSessionJoinInstructionsLabelText2(SessionViewModel obj, string value) { if (obj is SessionViewModel x) x.VirtualSessionJoinInstructions = value; }

	private static object GetVirtualSessionJoinButtonContent4(SessionViewModel obj) => obj;

	private static (bool value, bool success) GetEnableJoinVirtualSessionButton(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.EnableJoinVirtualSessionButton, true) : default;

	private static void SetEnableJoinVirtualSessionButton(SessionViewModel obj, bool value) { if (obj is SessionViewModel x) x.EnableJoinVirtualSessionButton = value; }

	private static object GetVirtualSessionJoinButtonController(SessionViewModel obj) => obj;

	/// <summary>
	/// JoinVirtualSessionCommand is asynchronous. It is read alongside
	/// EnableJoinVirtualSessionButton, which is a separate flag and is not computed from the
	/// command here.
	/// </summary>
	private static (IAsyncRelayCommand value, bool success) GetJoinVirtualSessionCommand(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.JoinVirtualSessionCommand, true) : default;

	private static object GetVirtualSessionJoinButtonContent5(SessionViewModel obj) => obj;

	private static (string value, bool success) GetVirtualSessionJoinCaption(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.VirtualSessionJoinCaption, true) : default;

	private static void SetVirtualSessionJoinCaption(SessionViewModel obj, string value) { if (obj is SessionViewModel x) x.VirtualSessionJoinCaption = value; }

	private static object GetCheckOutButtonInnerContent3(SessionViewModel obj) => obj;

	private static (bool value, bool success) GetShowAboutSection(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.ShowAboutSection, true) : default;

	private static object GetDescriptionWebViewContent(SessionViewModel obj) => obj;

	private static (SessionViewModel value, bool success) GetDescriptionWebViewContent2(SessionViewModel obj) => (obj, true);

	/// <summary>
	/// Description and Description2 expose the same member. Writing through either setter replaces
	/// the text that both the web-view target and the source target read.
	/// </summary>
	private static (string value, bool success) GetDescription(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.Description, true) : default;

	private static void SetDescription(SessionViewModel obj, string value) { if (obj is SessionViewModel x) x.Description = value; }

	private static object GetDescriptionSourceContent(SessionViewModel obj) => obj;

	private static (string value, bool success) GetDescription2(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.Description, true) : default;

	private static void SetDescription2(SessionViewModel obj, string value) { if (obj is SessionViewModel x) x.Description = value; }

	private static object GetDescriptionWebViewContent3(SessionViewModel obj) => obj;

	/// <summary>
	/// The setter replaces the whole collection reference. Editing items inside the existing
	/// ObservableCollection goes through the collection itself, not through SetTags.
	/// </summary>
	private static (System.Collections.ObjectModel.ObservableCollection<Jolly.Eventleaf.Api.Models.Guide.SessionTagModel> value, bool success) GetTags(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.Tags, true) : default;

	private static void SetTags(SessionViewModel obj, System.Collections.ObjectModel.ObservableCollection<Jolly.Eventleaf.Api.Models.Guide.SessionTagModel> value) { if (obj is SessionViewModel x) x.Tags = value; }

	private static object GetDescriptionWebViewContent4(SessionViewModel obj) => obj;

	/// <summary>
	/// Guards Tags separately from obj. A null Tags gives (0, false), while a list of three tags
	/// gives (3, true). The count is read at call time and is not stored.
	/// </summary>
	private static (int value, bool success) GetCount(SessionViewModel obj) =>
		(obj is SessionViewModel x && x.Tags != null) ? (x.Tags.Count, true) : default;

	private static object GetMobileTapSummaryContent3(SessionViewModel obj) => obj;

	/// <summary>
	/// Unlike the other source getters, this one hands back the Tags collection rather than the
	/// view model, so the bound target's source is that collection.
	/// </summary>
	private static object GetCheckOutButtonInnerContent4(SessionViewModel obj) => obj.Tags;

	/// <summary>
	/// IsSessionRatingAllowed is the last two-way pair. Its setter, like the others, ignores a null
	/// view model.
	/// </summary>
	private static (bool value, bool success) GetIsSessionRatingAllowed(SessionViewModel obj) =>
		(obj is SessionViewModel x) ? (x.IsSessionRatingAllowed, true) : default;

	private static void SetIsSessionRatingAllowed(SessionViewModel obj, bool value) { if (obj is SessionViewModel x) x.IsSessionRatingAllowed = value; }

	#endregion

}
