/*
 * Shows a notes menu whose binding context is a view model created in the constructor. Each time
 * the page appears, the view model loads its data again. Tapping an entry routes by its
 * destination to one of three note list pages. Exceptions in each step are logged rather than
 * rethrown.
 */
using System;
using Microsoft.Maui.Controls;
using EvdeTo.Helpers.Extensions;
using EvdeTo.Models;
using MenuItem = EvdeTo.Models.MenuItem;

namespace EvdeTo.Views.Event.Notes;

public partial class NotesSummary
{
    private readonly ViewModel.Event.Notes.NotesSummaryViewModel _viewModel;
        
    public NotesSummary() : base(true)
    {
        try
        {
            InitializeComponent();

            _viewModel = new ViewModel.Event.Notes.NotesSummaryViewModel();
            // The handler is attached before the view model becomes the binding context, so error
            // messages raised by later data loads reach the page.
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;

            BindingContext = _viewModel;
            Title = LocalizedResources.Strings.Notes;
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    protected override void OnAppearing()
    {
        try
        {
            base.OnAppearing();
            // Called on every appearance, not once in the constructor, so data is fetched again
            // whenever the page is shown.
            _viewModel.GetData();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    void OnItemTapped(object sender, ItemTappedEventArgs e)
    {
        // The finally block clears the selection even when the item is not a MenuItem or
        // navigation fails, so the same row can be tapped again.
        try
        {
            if (e.Item is not MenuItem selectedItem)
            {
                return;
            }
            GoToSelectedPage(selectedItem.Destination);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            ((ListView)sender).SelectedItem = null;
        }
    }

    private static void GoToSelectedPage(MenuItem.Destinations destination)
    {
        try
        {
            switch (destination)
            {
                case MenuItem.Destinations.ExhibitorNotes:
                    NavigationService.GoToExhibitorNoteListPage();
                    break;
                case MenuItem.Destinations.SessionNotes:
                   NavigationService.GoToSessionNoteListPage();
                    break;
                case MenuItem.Destinations.SpeakerNotes:
                    NavigationService.GoToSpeakerNoteListPage();
                    break;
                // The exception thrown here is caught just below and only logged, so an unknown
                // destination leaves the user on this page.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }
}
