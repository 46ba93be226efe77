/*
 * Hands a list of required option strings to a view model that becomes the page's binding context,
 * and closes the popup when that view model raises NeedToClose. The close handler is attached in
 * OnAppearing and removed in OnDisappearing, so it is hooked up only while the page is shown.
 * Every step catches and logs exceptions rather than rethrowing.
 */
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Sessions;
using Mopups.Animations;
using Mopups.Enums;
using Mopups.Pages;

namespace EvdeTo.Views.Event.Sessions
{
    public partial class RequiredOptionsForSessionPopupPage : PopupPage
    {
        #region Private members

        private readonly RequiredOptionsForSessionViewModel _viewModel;

        #endregion

        #region Constructor

        public RequiredOptionsForSessionPopupPage(List<string> requiredOptions)
        {
            try
            {
                InitializeComponent();

                _viewModel = new RequiredOptionsForSessionViewModel(requiredOptions);

                BindingContext = _viewModel;

                // Black at alpha 0.5 dims whatever lies under the popup by half.
                BackgroundColor = new Color(0, 0, 0, 0.5f);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion

        #region View LifeCycle

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Pairing this with the removal in OnDisappearing stops repeated show and hide
                // cycles from stacking duplicate handlers.
                _viewModel.NeedToClose += ViewModelNeedToClose;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();

                _viewModel.NeedToClose -= ViewModelNeedToClose;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The try block matters because an async void method returns no task, so a caller has
        /// nothing to observe a failure through.
        /// </summary>
        private async void ViewModelNeedToClose()
        {
            try
            {
                // Pops whichever popup is topmost on the shared stack.
                await NavigationService.PopupNavigation.PopAsync();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        #endregion
    }
}
