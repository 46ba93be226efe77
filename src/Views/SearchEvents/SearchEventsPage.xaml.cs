/*
 * Debounces search input for a page: each text change cancels the pending search, clears results
 * on blank text, and otherwise waits one second before running the view model's GetData with the
 * new text on the UI synchronization context. The view model built in the constructor is the
 * binding context and reports errors through OnShowErrorMessage.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.SearchEvents;
using EvdeTo.Views.Shared;
using Microsoft.Maui.Controls;
using Mopups.Interfaces;
using Mopups.Services;

namespace EvdeTo.Views.SearchEvents;

public partial class SearchEventsPage : BaseContentPage
{
    private readonly SearchEventsViewModel _viewModel;

    /// <summary>
    /// Replaced on every text change, so cancelling the previous source stops that change's pending
    /// delay.
    /// </summary>
    private CancellationTokenSource
        _searchTaskCancellationTokenSource = new();
    
    public SearchEventsPage()
        : base(false)
    {
        try
        {
            InitializeComponent();
            _viewModel = new SearchEventsViewModel();
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = _viewModel;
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
            // Focus is requested on every appearance, not only the first.
            SearchBar.Focus();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    private void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        try
        {
            if (e.NewTextValue == e.OldTextValue) return;
            CancellationTokenSource oldTokenSource = Interlocked.Exchange(ref _searchTaskCancellationTokenSource, new CancellationTokenSource());
            oldTokenSource.Cancel();
            
            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                _viewModel.EventList = null;
                return;
            }
            // OnlyOnRanToCompletion skips the continuation when the delay is cancelled; typing "a"
            // then "ab" within a second runs GetData only for "ab".
            Task.Delay(TimeSpan.FromMilliseconds(1000), _searchTaskCancellationTokenSource.Token).ContinueWith(async _ =>
            {
                await _viewModel.GetData(e.NewTextValue);
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }
}
