/*
 * Shows a dimmed filter popup whose view model holds the chosen session type, favorite type and
 * tag. The page relays the view model's apply and clear events to its public callbacks, and it
 * closes itself when the view model raises NeedToClose. It attaches these handlers when it appears
 * and detaches them when it disappears.
 */
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Sessions;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Mopups.Pages;
using System;
using EvdeTo.Helpers.Extensions;

namespace EvdeTo.Views.Event.Sessions;

public partial class SessionsFilterPopupPage : PopupPage
{
    /// <summary>
    /// Created once in the constructor and used as the BindingContext, so the XAML bindings and the
    /// event subscriptions share one instance.
    /// </summary>
    private readonly SessionsFilterPopupPageViewModel _viewModel;

    public OnApplyDelegate OnApply;
    public Action OnClear;

    public SessionsFilterPopupPage(SessionTypes sessionType = SessionTypes.All, FavoriteTypes favoriteType = FavoriteTypes.All, string selectedTag = null)
    {
        try
        {
            InitializeComponent();

            _viewModel = new SessionsFilterPopupPageViewModel
            (
                sessionType: sessionType,
                favoriteType: favoriteType,
                selectedTag: selectedTag
            );

            BindingContext = _viewModel;

            // Black at 0.5 alpha tints the page underneath the popup.
            BackgroundColor = new Color(0, 0, 0, 0.5f); 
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

            // The handlers are attached here and detached in OnDisappearing, so each appearance
            // adds one subscription and reopening the popup doesn't make events fire twice.
            _viewModel.OnApply += ViewModelOnApply;
            _viewModel.OnClear += ViewModelOnClear;
            _viewModel.NeedToClose += ViewModelNeedToClose;
        }
        catch (Exception e)
        {
            e.LogException();
        }

    }

    protected override void OnDisappearing()
    {
        try
        {
            base.OnDisappearing();

            _viewModel.OnApply -= ViewModelOnApply;
            _viewModel.OnClear -= ViewModelOnClear;
            _viewModel.NeedToClose -= ViewModelNeedToClose;
        }
        catch (Exception e)
        {
            e.LogException();
        }

    }

    private async void ViewModelNeedToClose()
    {
        try
        {
            // The argument true animates the removal of the top popup.
            await NavigationService.PopupNavigation.PopAsync(true);
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    private void ViewModelOnApply(SessionTypes sessionType, FavoriteTypes favoriteType, string selectedTagId)
    {
        try
        {
            // The values pass through unchanged, and with no OnApply set nothing happens.
            OnApply?.Invoke(sessionType, favoriteType, selectedTagId);
        }
        catch (Exception e)
        {
            e.LogException();
        }

        
    }

    private void ViewModelOnClear()
    {
        try
        {
            OnClear?.Invoke();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }
}
