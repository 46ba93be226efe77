/*
 * A survey list page that binds to its own SurveyListViewModel, reloads its data whenever the page
 * appears, and passes tapped survey summaries to the view model; exceptions are logged, not
 * rethrown.
 */
using System;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Surveys;
using EvdeTo.Views.Shared;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace EvdeTo.Views.Event.Surveys;

public partial class SurveyListPage : BaseContentPage
{
    private readonly SurveyListViewModel _viewModel;

    public SurveyListPage() : base(true)
    {
        try
        {
            InitializeComponent();
            _viewModel = new SurveyListViewModel();
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = _viewModel;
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
            // This runs on every appearance, so returning to the page refreshes the list.
            _viewModel.GetData();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void OnItemTapped(object? sender, ItemTappedEventArgs e)
    {
        // The finally block clears the selection even when navigation throws, so the tapped row
        // does not stay selected.
        try
        {
            // Tapped items of any other type are ignored.
            if (e.Item is SurveySummaryViewModel surveySummary)
            {
                SurveyListViewModel.GoToSelectedItem(surveySummary);
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            ((ListView)sender!).SelectedItem = null;
        }
    }
}
