/*
 * Code-behind for a page that shows one attendee. The constructor wraps the given list item in a
 * new view model, subscribes OnShowErrorMessage to that view model's error event, and sets it as
 * the binding context. Each time the page appears, it asks that view model to load data.
 * Exceptions in both steps are logged and not rethrown.
 */
using EvdeTo.Helpers;
using System;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Attendee;
using EvdeTo.ViewModel.Event.AttendeeList;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Attendee;

/// <summary>
/// Attendee page. Shows the selected attendee.
/// </summary>
public partial class Attendee : BaseContentPage
{
    private readonly AttendeeViewModel _viewModel;

    /// <summary>
    /// Constructor. Injects AttendeeListItem view model.
    /// </summary>
    /// <param name="attendeeListItemViewModel">Attendee list item view model instance.</param>
    public Attendee(AttendeeListItemViewModel attendeeListItemViewModel) : base(true)
    {
        try
        {
            InitializeComponent();

            _viewModel = new AttendeeViewModel(attendeeListItemViewModel);
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;

            BindingContext = _viewModel;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    #region Lifecycle Methods

    protected override void OnAppearing()
    {
        try
        {
            base.OnAppearing();

            // This runs after the base handler on every appearance, so the data is fetched again
            // each time the page is shown, not only once after construction.
            _viewModel.GetData();
        }
        catch (Exception exception)
        {
            exception.LogException();
        }
    }

    #endregion
}
