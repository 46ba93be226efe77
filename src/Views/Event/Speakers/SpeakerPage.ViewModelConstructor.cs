/*
 * Binds the speaker page to its view model, loads a speaker by id and records whether that load
 * succeeded, and sets the back button label depending on whether an event detail is showing.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading.Transformations;
using EvdeTo.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.Utilities;
using EvdeTo.ViewModel.Event.Speakers;
using EvdeTo.Views.Shared;
using Mopups.Services;
using FFImageLoading.Maui;

namespace EvdeTo.Views.Event.Speakers;

public partial class SpeakerPage : BaseContentPage
{
    public SpeakerPage(SpeakerViewModel viewModel)
    {
        InitializeComponent();

        // ShowSpeaker casts ViewModel back to SpeakerViewModel, so it must hold this instance.
        ViewModel = viewModel;
        BindingContext = viewModel;
    }

    public async Task<bool> ShowSpeaker(int speakerId)
    {
        // The awaited result is both stored in IsLoaded and returned, so a failed load leaves
        // IsLoaded false.
        return ((SpeakerViewModel)ViewModel).IsLoaded = await ((SpeakerViewModel)ViewModel).ShowSpeaker(speakerId);
    }

    public void EventDetailShowingChange()
    {
        // Both branches keep BackCommand; only the label changes, to the localized back text or
        // none.
        if (StateManager.EventDetailShowing())
        {
            Shell.SetBackButtonBehavior(this, new BackButtonBehavior()
            {
                Command = BackCommand,
                TextOverride = Strings.Back
            });
        }
        else
        {
            Shell.SetBackButtonBehavior(this, new BackButtonBehavior()
            {
                Command = BackCommand,
                TextOverride = string.Empty
            });
        }

        RefreshTabBar();
    }
}
