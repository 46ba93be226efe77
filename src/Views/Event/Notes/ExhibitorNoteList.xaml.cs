/*
 * Shows one exhibitor's notes, reloading them through a view model each time the page appears and
 * deleting a note once the user confirms. The constructor builds the view model for the exhibitor
 * id, routes its error event to the page and binds it, so it must run before loading or deleting.
 * Every method catches and logs exceptions rather than letting them escape.
 */
#region Using Directives

using System;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Notes;
using EvdeTo.Views.Shared;
using Microsoft.Maui.Controls;

#endregion

namespace EvdeTo.Views.Event.Notes;

public partial class ExhibitorNoteList : BaseContentPage
{
    #region Constant Fields

    readonly ExhibitorNoteListViewModel _listViewModel;

    #endregion

    #region Constructors

    public ExhibitorNoteList(int exhibitorId, string selectedExhibitorTitle)
        : base(true)
    {
        try
        {
            InitializeComponent();

            _listViewModel = new ExhibitorNoteListViewModel(exhibitorId);
            _listViewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = _listViewModel;

            // An empty title falls back to the event's exhibitor display name; if no event info is
            // loaded, the title stays null.
            Title = !string.IsNullOrEmpty(selectedExhibitorTitle) ? selectedExhibitorTitle : SelectedEventHelper.Instance.EventInfo?.GetExhibitorsDisplayNameOrDefault();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    #endregion

    #region Methods

    protected override void OnAppearing()
    {
        try
        {
            base.OnAppearing();
            // Loading here, not in the constructor, refreshes the list whenever the user returns
            // to this page.
            _listViewModel.GetData();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    async void DeleteNote_OnClicked(object sender, EventArgs e)
    {
        try
        {
            if (sender is not ImageButton selButton)
            {
                return;
            }

            // DisplayAlert returns true only when the Delete button is pressed.
            var isDelete = await DisplayAlert(LocalizedResources.Strings.DeleteNote, LocalizedResources.Strings.DeleteNoteMessage, LocalizedResources.Strings.Delete, LocalizedResources.Strings.Cancel);
            if (!isDelete)
            {
                return;
            }

            // Convert.ToInt32 turns a null parameter into 0, which the next check rejects.
            var exhibitorNoteId = Convert.ToInt32(selButton.CommandParameter);
            if (exhibitorNoteId < 1)
            {
                return;
            }

            _listViewModel.DeleteExhibitorNote(exhibitorNoteId);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    #endregion
}
