/*
 * Shows a list of sessions for picking one in a poll flow. The view model is built from the
 * next-page choice and is reloaded each time the page appears. A tapped session is passed to the
 * view model for navigation. Exceptions in each handler are logged, not rethrown.
 */
using System;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Polls;
using EvdeTo.Views.Shared;
using Microsoft.Maui.Controls;
using static EvdeTo.NavigationService;
using EvdeTo.Helpers;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Sessions;
using Microsoft.Maui.Controls.Xaml;

namespace EvdeTo.Views.Event.Polls;

public partial class PollSessionSelectionPage : BaseContentPage
{
    /// <summary>
    /// Stays null if InitializeComponent throws; later handlers then fail inside their own try
    /// blocks and only log.
    /// </summary>
    private readonly PollSessionSelectionViewModel _viewModel;

    public PollSessionSelectionPage(PollSessionSelectionNextPage nextPage) : base(true)
    {
        try
        {
            this.InitializeComponent();
            this._viewModel = new PollSessionSelectionViewModel(nextPage);
            this._viewModel.ShowErrorMessageEvent += this.OnShowErrorMessage;
            this.BindingContext = this._viewModel;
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
            // Runs on every appearance, so returning to this page reloads the data.
            this._viewModel.GetData();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    public void OnItemTapped(object sender, ItemTappedEventArgs e)
    {
        // The finally block clears SelectedItem even when navigation throws, so the tapped row
        // does not stay selected.
        try
        {
            // The as cast yields null for any other item type, and that null is passed on
            // unchanged.
            var data = e.Item as SessionListItemViewModel;

            this._viewModel.GoToNextPage(data);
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
}
