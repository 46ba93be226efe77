/*
 * Shows the post feed and a composer for new posts. The view model loads the feed on each
 * appearance, raises ScrollToEndEvent when the list should jump to its last post, and has its
 * timer stopped when the page disappears. Photos for a new post come from the library or the
 * camera, capped in size. A successful submit or delete reloads the feed.
 */
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Posts;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Posts;

public partial class PostListPage : BaseContentPage
{
    private readonly PostListViewModel _viewModel;

    public PostListPage() : base(true)
    {
        try
        {
            InitializeComponent();

            _viewModel = new PostListViewModel();
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            _viewModel.ScrollToEndEvent += ScrollToLatestPost;
            BindingContext = _viewModel;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    protected override async void OnAppearing()
    {
        try
        {
            base.OnAppearing();

            await _viewModel.GetData();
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
            // The timer is stopped before the base call, each time the page goes out of view.
            _viewModel.StopTimer();

            base.OnDisappearing();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void ScrollToLatestPost()
    {
        // The scroll runs through the app dispatcher, so it has its own try/catch: an exception
        // inside the dispatched action is not caught by this method.
        App.AppDispatcher.Dispatch(() =>
        {
            try
            {
                // The last item, PostList[^1], is scrolled to its end without animation; a null or
                // empty list is skipped, so the index never throws.
                if (_viewModel.PostList?.Count > 0)
                    PostCollectionView.ScrollTo(_viewModel.PostList[^1], null, ScrollToPosition.End, false);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        });
    }

    private async void OnSelectPhotoClicked(object? sender, EventArgs e)
    {
        try
        {
            var action = await DisplayActionSheet(Strings.SelectPhoto, Strings.Cancel, null, Strings.ChooseFromLibrary, Strings.TakePhoto);
            string? photo = null;
            if (action == Strings.ChooseFromLibrary)
            {
                photo = await MediaPickerHelper.PickPhotoAsync(MediaPickerHelper.MaxPostPhotoWidthHeight, MediaPickerHelper.MaxPostPhotoWidthHeight);
            }
            else if (action == Strings.TakePhoto)
            {
                // Capture support is checked first, so a device without a camera gets an alert
                // instead of a capture attempt.
                if (!MediaPicker.Default.IsCaptureSupported)
                {
                    await DisplayAlert(Strings.NoCamera, Strings.NoCameraAvailable, Strings.Ok);
                    return;
                }
                photo = await MediaPickerHelper.CapturePhotoAsync(MediaPickerHelper.MaxPostPhotoWidthHeight, MediaPickerHelper.MaxPostPhotoWidthHeight);
            }

            // Cancelling the action sheet or the picker leaves photo null or empty, and then the
            // view model is left unchanged.
            if (!string.IsNullOrEmpty(photo))
                _viewModel.UpdateNewPostPhotoUri(photo);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private async void OnSubmitPostClicked(object? sender, EventArgs e)
    {
        try
        {
            // The feed is reloaded only when the submit reports success.
            if (await _viewModel.SubmitNewPost())
                await _viewModel.GetData();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private async void OnDeletePostClicked(object? sender, EventArgs e)
    {
        try
        {
            if ((sender as Button)?.CommandParameter is not PostViewCellModel post) return;

            if (!await DisplayAlert(Strings.Delete, Strings.DeletePostMessage, Strings.Delete, Strings.Cancel)) return;

            // The view model leaves the list as it is, so the feed is loaded again without the post.
            if (await _viewModel.DeletePost(post.PostId))
                await _viewModel.GetData(reloadList: true);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
