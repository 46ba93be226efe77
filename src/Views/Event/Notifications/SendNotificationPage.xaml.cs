/*
 * Code-behind for a page that sends a notification: it creates and binds its view model, then
 * turns the view model's requests into UI actions. While the page is shown, a filter request from
 * the view model opens a registration option popup, and the popup's Apply result is passed back to
 * the view model. The send button validates first, asks the user to confirm, and only then tells
 * the view model to send.
 */
using System;
using System.Collections.Generic;
using EvdeTo.Controls;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Notifications;
using EvdeTo.Views.Shared;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using Color = Microsoft.Maui.Graphics.Color;

namespace EvdeTo.Views.Event.Notifications
{
    public partial class SendNotificationPage : BaseContentPage
    {
        readonly SendNotificationViewModel _viewModel;
        #region Constructor
        public SendNotificationPage() : base(false)
        {
            InitializeComponent();

            _viewModel = new SendNotificationViewModel();
            // The error handler is subscribed once for the page's lifetime, unlike the filter
            // handler, which is attached and detached as the page appears and disappears.
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = _viewModel;
        }
        #endregion

        #region Override Methods

        protected override void OnAppearing()
        {
            // Paired with the removal in OnDisappearing, so the popup can only be opened while the
            // page is on screen.
            _viewModel.ShowFilterPopup += ShowRegistrationOptionPopUp;
            try
            {
                base.OnAppearing();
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
                _viewModel.ShowFilterPopup -= ShowRegistrationOptionPopUp;
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }

        #endregion

        #region Methods

        private async void ShowRegistrationOptionPopUp(List<RegistrationOptionViewModel> selectedRegistrationOptions)
        {
            try
            {
                // A null selection becomes an empty list, so the popup opens with nothing
                // preselected.
                if (selectedRegistrationOptions is null)
                {
                    selectedRegistrationOptions = new List<RegistrationOptionViewModel>();
                }

                var popup = new RegistrationOptionPopupPage(selectedRegistrationOptions);
                popup.OnApply = (selectedRegOptions) =>
                {
                    _viewModel.ApplyPopupFilter(selectedRegOptions);
                };
                await NavigationService.PopupNavigation.PushAsync(popup);
            }
            catch (Exception e)
            {
                e.LogException();
            }
        }
        #endregion

        #region UI Events

        async void SendNotification_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                // Validation runs before the confirmation dialog, so an invalid notification
                // returns without prompting the user.
                bool isValidNotification = await _viewModel.IsNotificationValid();
                if (!isValidNotification)
                {
                    return;
                }

                bool attempSendNotification = await DisplayAlert(Strings.Notification, Strings.SendNotificationConfirmationMessage, Strings.Send, Strings.Cancel);
                if (attempSendNotification)
                {
                    // Reached only when the user picks Send; Cancel leaves the view model
                    // untouched.
                    _viewModel.SendNotification();
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
        #endregion
    }
}
