/*
 * Opens a contact's profile-photo post when its photo is tapped. The tap handler throws on an
 * unexpected tap parameter or binding context, or on a missing event key, and quietly returns when
 * there is nothing to open; otherwise it packs the item into a dictionary for the view model's
 * OpenPostCommand.
 */
using EvdeTo.Services.Business;
using EvdeTo.ViewModel.Event.Contacts;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Contacts;

public partial class ContactListPage : BaseContentPage
{
	public ContactListPage(ContactListViewModel viewModel, string eventKey)
    {
        // The key is handed over before InitializeComponent and before the view model is bound.
        OnEventKeyChanging(eventKey);
        InitializeComponent();
        BindingContext = viewModel;
    }

    private void OnPostProfilePhotoTapped(object? sender, TappedEventArgs e)
    {
        // The tap gesture must pass the tapped item's view model as its parameter; anything else
        // throws instead of being ignored.
        if (e.Parameter is not ContactListItemViewModel contactListItemViewModel)
            throw new Exception("Unable to recognise contact list item tapped.");

        if (BindingContext is not ContactListViewModel viewModel)
            throw new Exception("Unable to recognise ContactListViewModel in ContactListPage.");

        // Don't bother doing anything when there isn't a photo.
        if (contactListItemViewModel.PhotoUri == null || 
            viewModel.OpenPostCommand == null || 
            BindingContext == null || 
            contactListItemViewModel.Model.Post == null ||
            contactListItemViewModel.Model.Post.Type != PostType.ProfilePhotos) 
            return;
        
        // The key is read from EndpointService, not from the constructor argument. Because this
        // check comes before the DoesNotExist test, a null or empty key throws even for an item
        // whose photo is known to be missing.
        var eventKey = EndpointService.LastEventKey;

        if (eventKey == null || eventKey == Guid.Empty)
            throw new Exception("Unable to get event key on Contact List Page.");

        // Made a request to the backend for a 404 error. So don't do any more server requests if no photo is available.
        if (contactListItemViewModel.ProfilePhotoDownloadState == ProfilePhotoDownloadState.DoesNotExist)
            return;

        // The command's parameter is this dictionary, holding the tapped item itself plus a flag
        // fixed at false.
        var navigationParameter = new Dictionary<string, object>
        {
            {"EventlenItemDetails", contactListItemViewModel},
            {"IsNonSceEvent", false},
        };

        viewModel.OpenPostCommand.Execute(navigationParameter);
    }
}
