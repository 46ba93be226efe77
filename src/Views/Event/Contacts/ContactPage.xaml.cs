/*
 * Shows one event contact through a view model built from the given email and new-contact flag,
 * reloads its data whenever the page appears, and has the view model delete the contact only after
 * the user confirms. Exceptions in setup, appearing and deletion are logged rather than rethrown.
 */
using System;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Contacts;
using CommunityToolkit.Maui.Views;
using EvdeTo.LocalizedResources;
using EvdeTo.Views.Shared;
using Microsoft.Maui.Platform;

namespace EvdeTo.Views.Event.Contacts
{
	public partial class ContactPage : BaseContentPage
	{
		
		readonly ContactViewModel _viewModel;
		
		public ContactPage (string contactEmail, bool isNewContact) : base(true)
		{
            try
            {
                InitializeComponent ();

                _viewModel = new ContactViewModel(contactEmail, isNewContact);

                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;

                // Set last, after the error event is wired, so the bindings only ever see a fully
                // set-up view model.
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

                // Runs on every appearance, so returning to this page reloads the contact.
                _viewModel.GetData();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        /// <summary>
        /// Tap handler, so it is async void; the catch keeps exceptions from escaping it.
        /// </summary>
        private async void DeleteContactTapped(object sender, TappedEventArgs e)
        {
            try
            {
                var shouldDelete = await DisplayAlert(Strings.DeleteContact, Strings.DeleteContactMessage, Strings.Delete, Strings.Cancel);

                // Choosing Cancel gives false, leaving the contact untouched.
                if (!shouldDelete) return;
                
                await _viewModel.DeleteContact();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
