/*
 * Drives an exhibitor detail page. On load it builds the view model, keeps its current exhibitor
 * in _exhibitor, sets button text and visibility from tenant feature flags, and may open a
 * document named by a pending notification. Binding-context property changes then refill the
 * document list and, on the first qualifying change, set favorite text and content and action
 * visibility, then either route to a kiosk intake form or wire up the preference form.
 * Event-channel exhibitor updates are applied only when their exhibitor id matches. Tap handlers
 * navigate by Shell routes, using the exhibitor search route when the view model reports
 * navigation toward that page for the current TabIndex.
 */
using EvdeTo.Controls;
using EvdeTo.Models;
using EvdeTo.LocalizedResources;
using EvdeTo.Resources;
using EvdeTo.Services;
using EvdeTo.Services.Interfaces;
using EvdeTo.Utilities;
using EvdeTo.ViewModels.Event.Exhibitors;
using EvdeTo.Views.Shared;
using FFImageLoading.Maui;
using CommunityToolkit.Maui.Converters;
using Jolly.Eventleaf.Api.Models.Guide;
using ApiModels = Jolly.Eventleaf.Api.Models;
using Microsoft.Extensions.DependencyInjection;

namespace EvdeTo.Views.Event.Exhibitors;

[QueryProperty(nameof(ExhibitID), nameof(ExhibitID))]
[QueryProperty(nameof(ChatRoomId), nameof(ChatRoomId))]
public partial class ExhibitorPage : BaseContentPage
{
    #region Constants

    // A summary document has this name if it exists.
    const string SummaryName = "Detailed Exhibitor Booth Summary";

    #endregion

    #region Fields
    /// <summary>
    /// Assigned in OnLoaded from ViewModel.CurrentExhibitor. Every handler below reads it, so it is
    /// null until OnLoaded has run.
    /// </summary>
    private ExhibitorModel _exhibitor;
    /// <summary>
    /// Gates the one-time setup in BindingContext_PropertyChanged. Nothing here sets it back to
    /// false, so later CurrentExhibitor notifications only refresh the documents and visibility.
    /// </summary>
    private bool _initialLoad = false;
    #endregion

    #region Constructors
    public ExhibitorPage()
    {
        BaseConstructor(p_createAccount: false);
    }
    #endregion

    /// <summary>
    /// Value cannot be non-null by default, 
    /// parameter exists and is used by ViewModel 
    /// for initial case where user is attempting to 
    /// access favorited or recently viewed exhibitor
    /// </summary>
    public string ExhibitID { get; set; }

    /// <summary>
    /// Filled from the query parameter of the same name through the QueryProperty attribute on the
    /// class.
    /// </summary>
    public string ChatRoomId { get; set; }

    /// <summary>
    /// Picks whichever of the trimmed exhibitor name, singular term or plural term has the lowest
    /// StringSimilarity to MyName plus TheirName. MinBy keeps the first of equal scores, so with
    /// scores 3, 5 and 3 the exhibitor name is returned.
    /// </summary>
    private string ClosestExhibitableName
    {
        get
        {
            var list = new [] 
            {
                _exhibitor.Name.Trim(),
                Tenant.Localization.GetTerminology(TenantConstants.Localization.EXHIBITORS).Singular.Trim(),
                Tenant.Localization.GetTerminology(TenantConstants.Localization.EXHIBITORS).Plural.Trim()
            };

            return list
                .Select(x => new { str = x, score = StringSimilarity(x, MyName) + StringSimilarity(x, TheirName) })
                .MinBy(x => x.score).str;
        }
    }
    /// <summary>
    /// Last name first, joined by a space. A null part adds nothing, so a null Firstname with
    /// Lastname "Doe" gives "Doe ".
    /// </summary>
    public string MyName => ViewModel.Profile.Lastname?.Trim() + " " + ViewModel.Profile.Firstname?.Trim();
    /// <summary>
    /// Falls back to MyName only when Title is null. A blank title trims to an empty string and
    /// stays empty.
    /// </summary>
    public string MyTitle => ViewModel.Profile.Title?.Trim() ?? MyName;
    /// <summary>
    /// Built in the same last-then-first order as MyName, but from the exhibitor's profile fields.
    /// </summary>
    public string TheirName => _exhibitor.ProfileLastname?.Trim() + " " + _exhibitor.ProfileFirstname?.Trim();

    /// <summary>Handles list~detail page openings for reports with exhibitor arguments.</summary>
    public string ExhibitorID { set { OnUnloaded();
        // Setting ExhibitorID reruns the whole load cycle: unload, reset TabIndex to 0, store the
        // id in ExhibitID, then call OnLoaded. The later AttemptingNavigationTo checks therefore
        // see tab 0.
        TabIndex = 0;
        ExhibitID = value; OnLoaded(); } }

    /// <summary>Only handles direct openings to exhibitor pages, not via list~detail.</summary>
    /// <remarks>This may not be needed on Windows!</remarks>
    protected override void OnNavigatedTo(NavigatedToEventArgs p_args)
    {
        // Only logs when TabIndex is 0; no navigation or state change happens here.
        if (TabIndex == 0)
        {
            LogError("ExhibitorPage.OnNavigateTo - TabIndex: {0}", TabIndex);
        }
    }

    protected override void OnLoaded()
    {

        // Must run first because every later line reads ViewModel.
        InitVM(new ExhibitorVM(this));
        _exhibitor = ViewModel.CurrentExhibitor;

        BindingContext = ViewModel;

        // The owner image loads from the exhibitor's locally stored profile image path.
        ExhibitorOwnerImage.Source = _exhibitor.ProfileImageLocalPath;
        ScheduleButton.Text = Strings.SCHEDULE.ToUpper();
        SupportButton.Text = Strings.SUPPORT.ToUpper();
        VisitWebsiteButton.Text = Strings.EXHIBITOR_WEBSITE.ToUpper();

        // Team members see the exhibitor as a non-participant. RefreshStateProperties runs right
        // after the flag change.
        if (EventViewModel.IsTeamMember)
        {
            _exhibitor.IsParticipant = false;
            _exhibitor.RefreshStateProperties();
        }

        // Only include Order Placed when enabled, MySchedule enabled or hit always include.
        if (Tenant!.Featurebits1.HasFlag(FeatureBits1.OrderSchedule))
        {
            // With OrderSchedule on, the schedule container shows only with MySchedule or for a
            // team member. For example, a non-member without MySchedule gets it hidden.
            ScheduleContainer.IsVisible = Tenant.Featurebits2.HasFlag(FeatureBits2.MySchedule) || EventViewModel.IsTeamMember;
        }
        else // Order placed disabled, show button don't display parenthetical blurb.
        {
            ScheduleContainer.IsVisible = true;
        }

        // Hands the exhibitor the page's Localize and OnFavoriteChanged callbacks.
        _exhibitor.InitProperties(Localize, OnFavoriteChanged);

        // Routes the shell back button to BackButtonTapped instead of the default behavior.
        Shell.SetBackButtonBehavior(this, new BackButtonBehavior
        {
            Command = new Command(BackButtonTapped),
        });

        // In list mode, AccessFavoriteRecent receives ExhibitID with Download as its callback, and
        // Download is also invoked directly.
        if (_isList)
        {
            // sets _exhibitor
            App.AccessFavoriteRecent(ExhibitID, ListType.Exhibitor, Download);
            Download();
        }

        // A pending notification selects the first document whose TypeId equals the notification's
        // resource type id and opens it by index.
        if (App.ActiveNotificationData != null)
        {
            // we want to select a document item
            // determine which object it was

            var note = App.ActiveNotificationData;
            var found = false;
            var index = 0;

            foreach (var document in _exhibitor.Documents)
            {
                if (document.TypeId == note.ExhibitDocumentationResourceTypeId)
                {
                    found = true;
                    index = _exhibitor.Documents.IndexOf(document);
                    break;
                }
            }

            if (found)
            {
                var qp = new Dictionary<string, object>
                {
                    ["ID"] = _exhibitor.ExhibitorId,
                    ["Index"] = index,
                };

                // The document route receives the exhibitor id and the document's position in
                // _exhibitor.Documents.
                Shell.Current.GoToAsync($"document", qp);
            }

            // Cleared whether or not a document matched, so each notification is handled only
            // once.
            App.ActiveNotificationData = null;
        }
    }

    /// <summary>
    /// Updates Exhibitor entry once received via event channel.
    /// </summary>
    protected override void UpdateExhibitor(ApiModels.ExhibitorModel exhibitorData, EventModel? _)
    {
        // Updates for other exhibitors are ignored. On a match, the base update runs and then
        // MakeSafe is called with this page's property-change handler.
        if (_exhibitor.ExhibitorId == exhibitorData.ExhibitorId)
        {
            base.UpdateExhibitor(exhibitorData, _);
            this.MakeSafe(BindingContext_PropertyChanged);
        }
    }


    void BindingContext_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if ((e.PropertyName == "Documents" || e.PropertyName == "CurrentExhibitor") && ViewModel is not null && ViewModel.Documents is not null)
        {
            // Drops the summary document by exact name and sorts the rest by name. For example,
            // "B", the summary and "A" become "A", "B".
            DocumentCollection.ItemsSource = ViewModel.Documents
                .Where(x => x.DocumentName != SummaryName)
                .OrderBy(x => x.DocumentName)
                .ToList();
        }

        // Everything below waits until CurrentExhibitor exists and reports IsInitialized.
        if (e.PropertyName == "CurrentExhibitor" && ViewModel is not null && ViewModel.CurrentExhibitor is not null && ViewModel.CurrentExhibitor.IsInitialized)
        {
            // The location block shows when any exhibition component exists or the exhibitor has a
            // profile id.
            ExhibitorLocationStackContainer.IsVisible = ExhibitionComponents.Any() || ViewModel.CurrentExhibitor.ProfileId is not null;

            // Shown here, but the one-time setup below may hide it again through
            // acceptsExhibitorRequests.
            ActionsStack.IsVisible = true;

            if (!_initialLoad)
            {
                _initialLoad = true;
                ManageHomeButton(_exhibitor.Id, _exhibitor.LocalPath);
                BtnFavorite.Text = _exhibitor.IsFavorite ? Strings.UNFAVORITE : Strings.FAVORITE;

                // Requests are accepted only when the exhibitor is not an intake form, has no
                // form, and allows connection requests.
                var acceptsExhibitorRequests = _exhibitor is { IsIntakeForm: false, Form: null, DisallowConnectionRequests: false };
                var section = App.GetService<IDataService>().Configuration.Sections.Find(x => x.Name == ConfigSection.Exhibitors);
                var hasAvailableContent = section != null && !section.IsHiddenFromMe;
                // Hidden by default and shown only when more than one content entry comes back; a
                // single entry keeps it hidden.
                AvailableContent.IsVisible = false;
                if (hasAvailableContent)
                {
                    var available = ViewModel.GetContentFunctionality(_exhibitor.Id, Tenant.Featurebits2.HasFlag(FeatureBits2.ContentShowRelated));
                    AvailableContent.IsVisible = available.Count > 1;
                }
                ActionsStack.IsVisible = acceptsExhibitorRequests;

                // For intake-form exhibitors, a non-numeric or null ExhibitID parses to -1, which
                // the intake method reports as a misconfigured form. ExhibitID is then cleared and
                // the preference wiring is skipped.
                if (_exhibitor.IsIntakeForm)
                {
                    // ExhibitID is the exhibit document resource row. It is supplied during a notification event.
                    NavigateToKioskIntake(int.TryParse(ExhibitID, out var row) ? row : -1);
                    ExhibitID = null;
                    return;
                }

                if (_exhibitor.Form != null)
                {
                    // Resets the form's preference score before the preference form's events are
                    // wired.
                    _exhibitor.Form.ResetPreferenceScore();

                    PreferencesStackContainer.IsVisible = true;
                    // they've seen and saved at least one intake form
                    PreferencesStackContainer.IsVisible = true;
                    // Replaces the ##NAME## placeholder in the localized heading with the form's
                    // title.
                    frmPreference.TitleChanged += (s, e) => PreferencesTitle.Text = Strings.EXHIBITOR_PREFERENCES_FOR.Replace("##NAME##", e.Title);
                    // Acts only on a new, non-empty parse for a non-participant. When preferences
                    // are not modifiable and the chosen parent index differs from the first stored
                    // preference id, the stored preferences are cleared before
                    // SetDetailedPreference(false).
                    frmPreference.FormParseComplete += (s, e) =>
                    {
                        if (e.IsNew && !e.IsEmpty && !_exhibitor.IsParticipant)
                        {
                            // only allow 1 summary item that is not modifiable after being created
                            // Due to the tangle of events, this is where we need to initialize the array and why
                            // its done second
                            if (_exhibitor.Form.PreferenceModifiable != true)
                            {
                                // changed to one preference per parent choice.
                                // if the parent question has changed, its punishment time.
                                if (frmPreference.Preferences != null && frmPreference.Parent?.Index != _exhibitor?.ExhibitorPreferences?.FirstOrDefault()?.ExhibitorPreferenceId)
                                {
                                    _exhibitor?.ExhibitorPreferences?.Clear();
                                    _exhibitor?.RefreshStateProperties();
                                }

                                _exhibitor?.SetDetailedPreference(false);
                            }
                        }
                    };
                    // The final visibility comes from ValidForService and overrides the two
                    // earlier assignments.
                    PreferencesStackContainer.IsVisible = frmPreference.ValidForService;
                }

            }
        }

    }




    /// <summary>
    /// A negative row shows the misconfigured-form alert. Otherwise the document is downloaded, and
    /// a null or non-file URI shows the download failure alert.
    /// </summary>
    private async Task NavigateToKioskIntake(int row)
    {
        if (row >= 0)
        {
            var uri = await ViewModel.DownloadExhibitDocument(row);
            if (uri?.IsFile == true)
            {
                //show form for team member



                var stream = File.OpenRead(uri.LocalPath);
                // The downloaded file's full text is fed to KioskFormParser.
                var streamReader = new StreamReader(stream);
                var text = streamReader.ReadToEnd();
                var formParser = new KioskFormParser();
                formParser.Stream(text);

                KioskFormSubmission submission;
                // Saved preference text is deserialized as JSON into a submission. Without it, a
                // fresh submission is built from the parser and an anonymous user from
                // SyncService.
                if (!string.IsNullOrEmpty(_exhibitor.ExhibitorPreferenceText))
                {
                    var submissionData = System.Text.Json.JsonSerializer.Deserialize<KioskFormSubmission>(_exhibitor.ExhibitorPreferenceText);
                    submission = new KioskFormSubmission(submissionData);
                }
                else
                    submission = new KioskFormSubmission(formParser, GetService<SyncService>().CreateAnonymousUser());
                // When heading toward exhibitor search, extra keys enable search and pass the
                // source exhibitor id, the profile and menu location 1.
                if (ViewModel.AttemptingNavigationTo<ExhibitorSearchPage>(TabIndex))
                {
                    Utilities.Formatter.NavigateToKioskIntakePage(this, new []{ 
                        new KeyValuePair<string, object>(KioskConstants.SubmissionStatesKey, submission),
                        new KeyValuePair<string, object>(KioskConstants.ExhibitorSearchEnableKey, true),
                        new KeyValuePair<string, object>(KioskConstants.SourceExhibitorId, ViewModel.CurrentExhibitor!.ExhibitorId),
                        new KeyValuePair<string, object>(KioskConstants.ExhibitorProfileKey, ViewModel.Profile),
                        new KeyValuePair<string, object>(KioskConstants.CallbackUrl, "Exhibitor/kioskCallback"),
                        new KeyValuePair<string, object>("ModifyKioskMenuLocation", 1)
                    });

                }
                else
                {
                    // Otherwise only the submission and the callback route are passed.
                    Utilities.Formatter.NavigateToKioskIntakePage(this, new [] { 
                        new KeyValuePair<string, object>(KioskConstants.SubmissionStatesKey, submission), 
                        new KeyValuePair<string, object>(KioskConstants.CallbackUrl, "Exhibitor/kioskCallback")
                    });
                }
            }
            else
            {
                await DisplayAlert(Strings.ERROR, Strings.DOWNLOAD_FAILURE_HINT, Strings.OKAY);
            }
        }
        else
        {
            await DisplayAlert(Strings.ERROR, Strings.MISCONFIGURED_INTAKE_FORM, Strings.OKAY);
        }
    }

    #region Event Handlers


    // Event handler for input in the entry. This updates the Exhibitor object with the current text entered. This is effectively treated as one-way data. 
    private void ExhibitorNoteEntry_TextChanged(object? sender, TextChangedEventArgs e)
    {
        // Note edits are ignored in list mode. The note is written only when it differs, so an
        // equal value is never reassigned.
        if (!_isList)
        {
            if (this.MakeSafe() is ExhibitorPage page && page is not null && page._exhibitor is not null)
            {
                if (_exhibitor.ParticipantNote != e.NewTextValue) _exhibitor.ParticipantNote = e.NewTextValue;
            }
        }
    }


    private void OnDocumentsClicked(object? sender, EventArgs e)
    {
        IsMachineGenerated = true;

        var qp = new Dictionary<string, object>
        {
            [nameof(ExhibitListPage.ExhibitDocuments)] = _exhibitor.Documents
        };

        // Passes _exhibitor.Documents unfiltered, so the list includes the summary document that
        // DocumentCollection hides.
        Shell.Current.GoToAsync(nameof(ExhibitListPage), qp);
    }

    private void OnDocumentClicked(object? sender, TappedEventArgs args)
    {
        // The tap parameter is the row's bound DocumentModel.
        var document = args.Parameter as DocumentModel;

        // Index is the document's position in _exhibitor.Documents, not in the sorted, filtered
        // list shown on screen.
        var qp = new Dictionary<string, object>
        {
            ["ID"] = _exhibitor.Id,
            ["Index"] = _exhibitor.Documents.IndexOf(document!)
        };

        Shell.Current.GoToAsync($"document", qp);
    }

    private async void OnScheduleClick(object? sender, EventArgs e)
    {
        if (ViewModel.AttemptingNavigationTo<ExhibitorSearchPage>(TabIndex))
        {
            // Uri.EscapeDataString keeps a name like "A&B" from splitting the query; it is sent as
            // "A%26B".
            await Shell.Current.GoToAsync($"{nameof(ExhibitorSearchPage)}?Support=Schedule&Exhibitor={_exhibitor.Id}&ExhibitorName={Uri.EscapeDataString(_exhibitor.Name!)}");
        }
        else
        {
            // Outside the search flow, the schedule view opens directly for this exhibitor.
            await Shell.Current.GoToAsync($"{nameof(ScheduleViewPage)}?ExhibitorId={_exhibitor.Id}&ExhibitorName={Uri.EscapeDataString(_exhibitor.Name!)}");
        }
    }

    private async void OnSupportClicked(object? sender, EventArgs e)
    {
        if (ViewModel.AttemptingNavigationTo<ExhibitorSearchPage>(TabIndex))
        {
            await Shell.Current.GoToAsync($"{nameof(ExhibitorSearchPage)}?Support=Support&Exhibitor={_exhibitor.Id}&ExhibitorName={Uri.EscapeDataString(_exhibitor.Name!)}");
        }
        else
        {
            // Outside the search flow, support opens ImportExportPage for this exhibitor.
            await Shell.Current.GoToAsync($"{nameof(ImportExportPage)}?ExhibitorId={_exhibitor.Id}&ExhibitorName={Uri.EscapeDataString(_exhibitor.Name!)}");
        }
    }
    
    /// <summary>
    /// When this exhibitor has content that is related, there will be a way to switch to it.
    /// </summary>
    private async void OnContentClicked(object? sender, EventArgs e)
    {
        var avail = ViewModel.GetContent(_exhibitor.Id, Tenant.Featurebits2.HasFlag(FeatureBits2.ContentShowRelated));
        // Each sheet label is the entry's Parameter, or else the label text of the config section
        // named by the entry.
        var tabs = avail.Select(x => x.Parameter ?? App.GetService<IDataService>().Configuration.Sections.Find(y => y.Name == x.ConfigSectionName)?.LabelText).ToArray();
        
        var result = await DisplayActionSheet(Strings.CONTENT, Strings.Cancel, null, tabs);
        // Compares the chosen text to the displayed tab labels. Cancel or no match gives -1 and
        // nothing happens.
        var row = result == null ? -1 : Array.IndexOf(tabs, result);
        // The callback runs only when both a matched section and a chosen row exist. avail and
        // tabs share order, so row indexes both.
        var section = ViewModel.GetMatchedSection(_exhibitor.Id);
        
        if (section != null && row >= 0)
        {
            avail[row].ItemSelectedCallback.Invoke(section, Tenant.Featurebits2.HasFlag(FeatureBits2.ContentShowRelated));
        }
    }

    #region Facility Icons GV
    private void InitializePage()
    {
        // Counts true booleans and non-empty IEnumerable<object> values among the public
        // properties of ExhibitionComponents.
        var howManyExhibitionComponents = CountTruthyProperties(ExhibitionComponents);

        // Exhibitor Studio Height Negative Default is 23, exhibitor model components column is at index 2
        var exhibitorStudioHeight = 80 * (3 - howManyExhibitionComponents);
        // With 0 components the height is 240, giving a span of 4. One component gives 3, two give
        // 2, and three or more give 1.
        Grid.SetRowSpan(ExhibitorLocationStack, exhibitorStudioHeight < 80 ? 1 : (int)Math.Ceiling(exhibitorStudioHeight / 80.0 * 1) + 1);

        // The location button is square, sized at a twentieth of the page width.
        ExhibitorLocationButton.HeightRequest = ExhibitorLocationButton.WidthRequest = Width / 20;

        ResetButtonAspect();
    }

    private void ResetButtonAspect()
    {
        ResetButtonAspect(FacilityIconButton);
        ResetButtonAspect(EventStationFacilityIconButton);
        ResetButtonAspect(SocialMediaFacilityIconButton);
        ResetButtonAspect(SessionPresentationFacilityIconButton);
        ResetButtonAspect(SculptureFacilityIconButton);
        ResetButtonAspect(MagicShowFacilityIconButton);
        ResetButtonAspect(GameFacilityIconButton);
        ResetButtonAspect(EducationalFacilityIconButton);
    }

    private static void ResetButtonAspect(ImageButton imageButton)
    {
        // Clears the source first, then assigns an image source from an empty file name.
        imageButton.Source = null;
        imageButton.Source = ImageSource.FromFile(string.Empty);
    }

    void Animate()
    {
        var icons = new[] 
        { 
            EventStationFacilityIconButton,
            FacilityIconButton,
            SocialMediaFacilityIconButton,
            SessionPresentationFacilityIconButton,
            SculptureFacilityIconButton,
            MagicShowFacilityIconButton,
            GameFacilityIconButton,
            EducationalFacilityIconButton
        };
        // Only currently visible icons count toward centering the row.
        var numtruthy = icons.Count(icon => icon.IsVisible);	// get count of truthy properties

        // Currently doesn't account for icons changing size in the xaml, but honestly with some scrutiny it probably could.
        var b = new Animation(f => ExhibitorFacilityStationIconRow.TranslationX = f, ExhibitorFacilityStationIconRow.TranslationX, ((350 / 2) - ((20 * numtruthy) / 2)));

        // Slides the icon row over 550 ms from its current offset to 175 minus 10 per visible
        // icon. Four visible icons end at 135, and the finished callback pins that final value.
        b.Commit(this, "SimpleAnimation", length: 550, easing: Easing.Linear, finished: (v, c) => ExhibitorFacilityStationIconRow.TranslationX = v);
    }

    /// <summary>
    /// Reflects over the properties of the static type T, not the runtime type. Strings and
    /// value-type lists do not match IEnumerable&lt;object&gt;, so they count 0.
    /// </summary>
    static int CountTruthyProperties<T>(T p_obj)
    {
        var count = 0;

        if (typeof(T).GetProperties().Select(k => k.GetValue(p_obj)).ToList() is not { } objValues)
        {
            return 0;
        }

        foreach (var value in objValues)
        {
            count += value switch
            {
                bool { } boolVal when boolVal == true => 1,
                IEnumerable<object> arrNonEmpty when arrNonEmpty.Any() => 1,
                _ => 0
            };
        }

        return count;
    }
    #endregion

    private async void OnVisitWebsiteClicked(object sender, EventArgs e)
    {
        // ConfigureAwait(false) lets the continuation leave the UI thread; nothing runs after it.
        await ViewModel.OpenWebSiteAsync().ConfigureAwait(false);
    }


    #endregion

    private void FrmPreference_IntakeFormPreferenceChanged(object? sender, EventArgs e)
    {
    }

    /// <summary>
    /// All three document handlers call DownloadDocuments, whichever item was tapped.
    /// </summary>
    void OnDownloadButton_Clicked(object? sender, EventArgs e) => ViewModel.DownloadDocuments();
    void ShareDocument_OnTapped(object? sender, TappedEventArgs e) => ViewModel.DownloadDocuments();
    void DownloadDocument_OnTapped(object? sender, TappedEventArgs e) => ViewModel.DownloadDocuments();

    /// <summary>
    /// Item layout of a document row: title and file name on the left, download and share icons on the right.
    /// </summary>
    private DataTemplate CreateDocumentTemplate()
    {
        // Looks in the page's resources first, then the application's. The application indexer
        // throws when the key is missing there too.
        object GetResource(string key) =>
            Resources.TryGetValue(key, out var value) ? value : Application.Current!.Resources[key];

        return new DataTemplate(() =>
        {
            // Text takes the star column and both icons share the auto column; the platform checks
            // below leave at most one icon visible.
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)
                },
                BindingContext = new DocumentModel()
            };

            var textStack = new VerticalStackLayout();
            var viewTap = new TapGestureRecognizer();
            // Binding "." makes the row's own DocumentModel the tap parameter.
            viewTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            viewTap.Tapped += ViewDocument_OnTapped;
            textStack.GestureRecognizers.Add(viewTap);

            var titleLabel = new Label
            {
                FontSize = (double)GetResource("ListItemTitleFontSize"),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            titleLabel.SetBinding(Label.TextProperty, "DocumentName");
            titleLabel.SetValue(Label.TextColorProperty, GetResource("HyperlinkColor"));
            textStack.Add(titleLabel);

            var fileLabel = new Label
            {
                FontSize = (double)GetResource("ListItemAccentFontSize"),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            // The converter hides the file label when FileName has no text.
            fileLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("FileName", converter: (IValueConverter)GetResource("IsTextVisibleConverter")));
            fileLabel.SetBinding(Label.TextProperty, "FileName");
            fileLabel.SetValue(Label.TextColorProperty, GetResource("ListItemAccentColor"));
            textStack.Add(fileLabel);

            grid.Add(textStack, 0);

            // The download icon appears only on Windows.
            var downloadImage = new SvgCachedImageTinted
            {
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Source = Images.Download,
                IsVisible = DeviceInfo.Platform == DevicePlatform.WinUI
            };
            downloadImage.SetValue(SvgCachedImageTinted.TintColorProperty, GetResource("HyperlinkColor"));
            var downloadTap = new TapGestureRecognizer();
            downloadTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            downloadTap.Tapped += DownloadDocument_OnTapped;
            downloadImage.GestureRecognizers.Add(downloadTap);
            grid.Add(downloadImage, 1);

            // The share icon appears only on iOS and Android.
            var shareImage = new SvgCachedImageTinted
            {
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Source = Images.Share,
                IsVisible = DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android
            };
            shareImage.SetValue(SvgCachedImageTinted.TintColorProperty, GetResource("HyperlinkColor"));
            var shareTap = new TapGestureRecognizer();
            shareTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            shareTap.Tapped += ShareDocument_OnTapped;
            shareImage.GestureRecognizers.Add(shareTap);
            grid.Add(shareImage, 1);

            return grid;
        });
    }

}
