/*
 * Shows an event's post feed and lets a signed-in user who is registered for the event add and
 * delete posts. GetData passes the highest PostId already in PostList to GetPosts and appends the
 * posts it returns in ascending id order, then raises ScrollToEndEvent. Every GetData run ends by
 * restarting a 30-second timer that calls GetData again, so the feed keeps polling until StopTimer
 * is called. The IsBusy, IsSubmittingNewPost and IsDeletingPost flags stop each operation from
 * running twice at once, and the last two drive the computed EnableSendButton and
 * IsNewPostUiEnabled bindings.
 */
using System.Collections.ObjectModel;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;
using Newtonsoft.Json;
using TimeZoneConverter;
using TimeZoneNames;

namespace EvdeTo.ViewModel.Event.Posts;

public partial class PostListViewModel : BaseViewModel
{
    #region Fields

    [ObservableProperty()] private ObservableCollection<PostViewCellModel> postList;
    /// <summary>
    /// The NotifyPropertyChangedFor attributes are needed because the two computed properties read
    /// this field and would otherwise not refresh in the UI.
    /// </summary>
    [ObservableProperty()]
    [NotifyPropertyChangedFor(nameof(EnableSendButton))]
    [NotifyPropertyChangedFor(nameof(IsNewPostUiEnabled))]
    private string newPostText;
    [ObservableProperty()]
    [NotifyPropertyChangedFor(nameof(EnableSendButton))]
    [NotifyPropertyChangedFor(nameof(IsNewPostUiEnabled))]
    private string newPostPhotoUri;
    [ObservableProperty()] private string displayMessage;
    [ObservableProperty()] private bool showRefreshIndicator;
    [ObservableProperty()]
    [NotifyPropertyChangedFor(nameof(EnableSendButton))]
    [NotifyPropertyChangedFor(nameof(IsNewPostUiEnabled))]
    private bool isSubmittingNewPost;
    [ObservableProperty()]
    [NotifyPropertyChangedFor(nameof(EnableSendButton))]
    [NotifyPropertyChangedFor(nameof(IsNewPostUiEnabled))]
    private bool isDeletingPost;
    private const int RefreshTimeInMilliseconds = 30000;
    private readonly bool _canUserViewPosts;
    /// <summary>
    /// Filled from the file when a photo path is set; SubmitNewPost uploads these bytes, not the
    /// path.
    /// </summary>
    private byte[] _newPostPhotoBytes;
    private StoppableTimer _refreshTimer;
    #endregion

    #region Constructor

    public PostListViewModel()
    {
        // Evaluated once at construction, so a later sign-in or registration is not picked up by
        // this instance.
        _canUserViewPosts = SettingsHelper.Instance.IsUserSignedIn() && SelectedEventHelper.Instance.IsUserRegisteredForEvent();
        PostList = new ObservableCollection<PostViewCellModel>();
    }

    #endregion

    #region Properties


    public int MaxPostLength => 225;

    public bool IsNewPostUiEnabled => _canUserViewPosts && !IsSubmittingNewPost;

    /// <summary>
    /// A photo with blank text still enables sending, e.g. NewPostText "  " with a photo path gives
    /// true.
    /// </summary>
    public bool EnableSendButton => _canUserViewPosts && 
        !IsSubmittingNewPost && 
        (!string.IsNullOrWhiteSpace(NewPostText) || !string.IsNullOrWhiteSpace(NewPostPhotoUri));


    #endregion

    #region Events

    public event Action ScrollToEndEvent;

    #endregion

    #region Methods

    public void UpdateNewPostPhotoUri(string postImageUri)
    {
        try
        {
            // The file is read right away; if reading throws, the catch skips the next line, so
            // the previous bytes and path stay in place.
            _newPostPhotoBytes = string.IsNullOrEmpty(postImageUri) ? null : File.ReadAllBytes(postImageUri);

            NewPostPhotoUri = postImageUri ?? string.Empty;
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }
    

    public async Task<bool> SubmitNewPost()
    {
        try
        {
            if (IsSubmittingNewPost) 
                return false;
            IsSubmittingNewPost = true;

            // Writing the trimmed text back also updates the bound entry field and the computed
            // properties.
            NewPostText = NewPostText?.Trim();

            // Whitespace-only text without photo bytes ends here with false.
            if (string.IsNullOrEmpty(NewPostText) && (_newPostPhotoBytes == null || _newPostPhotoBytes.Length < 1))
                return false;

            var result = (await GuideApiClient.AddPost(new AddPostApiModel(
                SettingsHelper.Instance.Email,
                SettingsHelper.Instance.Password)
            {
                EventId = SelectedEventHelper.Instance.EventInfo.EventId,
                PostText = NewPostText,
                PostImageBytes = _newPostPhotoBytes
            }));

            // Success needs a non-null result with ResultCode 0 and Data true; anything else,
            // including a null result, is treated as a failure.
            if (!(result is { ResultCode: 0, Data: true }))
            {
                var errorMessage = result?.ErrorMessage;
                // With no server message, the generic handler picks a message from the result
                // code.
                if (string.IsNullOrEmpty(errorMessage))
                    GeneralErrorApiResultHandle(result?.ResultCode, "");
                else
                    ShowErrorMessage(Strings.SendFailed, errorMessage);
                return false;
            }

            // The draft is cleared only after a confirmed success, so a failed send keeps the
            // user's text and photo.
            NewPostText = string.Empty;
            _newPostPhotoBytes = null;
            NewPostPhotoUri = string.Empty;
            return true;
        }
        catch (Exception e)
        {
            e.LogException();
            return false;
        }
        finally
        {
            IsSubmittingNewPost = false;
        }
    }

    public async Task<bool> DeletePost(int postId)
    {
        try
        {
            if (IsDeletingPost)
                return false;
            IsDeletingPost = true;

            // The caller gets true only on confirmed deletion; this method does not remove the
            // post from PostList itself.
            var result = (await GuideApiClient.DeletePost(postId));

            if (!(result is { ResultCode: 0, Data: true }))
            {
                var errorMessage = result?.ErrorMessage;
                if (string.IsNullOrEmpty(errorMessage))
                    GeneralErrorApiResultHandle(result?.ResultCode, "");
                else
                    ShowErrorMessage(Strings.GeneralErrorMessage, errorMessage);
                return false;
            }

            return true;
        }
        catch (Exception e)
        {
            e.LogException();
            return false;
        }
        finally
        {
            IsDeletingPost = false;
        }
    }

    public async Task GetData(bool reloadList = false, bool showRefreshIndicator = false)
    {
        //don't run multiple times
        if (IsBusy)
            return;
        try
        {
            IsBusy = true;

            if (showRefreshIndicator)
                ShowRefreshIndicator = true;

            // Stopping the timer here keeps it from firing while this load runs; the finally block
            // restarts it.
            StopTimer();

            if (!SettingsHelper.Instance.IsUserSignedIn())
            {
                DisplayMessage = Strings.LogInRequiredToAccessPostsMessage;
                return;
            }

            if (!_canUserViewPosts)
            {
                DisplayMessage = Strings.RegistrationRequiredToAccessPostsMessage
                                 + Environment.NewLine + Environment.NewLine + Strings.LogInAsDifferentUserMessage;
                return;
            }

            // Replacing the list makes the next step send a null id, so GetPosts is called without
            // a last id.
            if (reloadList)
                PostList = new ObservableCollection<PostViewCellModel>();

            var anyPosts = PostList?.Count > 0;
            // For held ids 3, 7 and 5 the value is 7; for an empty list it is null.
            int? lastPostId = anyPosts ? PostList?.Max(x => x.PostId) : null;

            var result = await GuideApiClient.GetPosts(lastPostId);

            // On any failed call the held posts are dropped, not kept.
            if (result is not { ResultCode: 0 } || result.Data == null)
            {
                PostList = new ObservableCollection<PostViewCellModel>();
                GeneralErrorApiResultHandle(result?.ResultCode, "");
                return;
            }

            var newPosts = ConvertModelHelper.ConvertApiPostModelsToViewModels(result.Data);
            if (newPosts == null)
            {
                PostList = new ObservableCollection<PostViewCellModel>();
                ShowErrorMessage(Strings.GeneralErrorTitle, Strings.GeneralErrorMessage);
                return;
            }
            if (newPosts.Count > 0)
            {
                // Sorting ascending keeps the newest post last, e.g. returned ids 9 and 8 are
                // appended as 8, 9.
                PostList.AddRange(newPosts.OrderBy(x => x.PostId).ToList());
                await Task.Delay(500);
                // Subscribers are told to scroll only when new posts arrived, and only half a
                // second after they were added.
                ScrollToEndEvent?.Invoke();
            }


        }
        catch (Exception e)
        {
            e.LogException();
        }
        finally
        {
            IsBusy = false;
            ShowRefreshIndicator = false;

            // Runs even after the sign-in and registration early returns; ResetTimer itself does
            // nothing when the user cannot view posts.
            ResetTimer();
        }
    }

    public void StopTimer()
    {
        try
        {
            _refreshTimer?.Stop();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    private void ResetTimer()
    {
        try
        {
            if (!_canUserViewPosts)
                return;

            _refreshTimer?.Stop();

            // The timer is built once and reused; its callback calls GetData with default
            // arguments, so polling appends without showing the refresh indicator.
            _refreshTimer ??= new StoppableTimer(TimeSpan.FromMilliseconds(RefreshTimeInMilliseconds),
                async void () =>
                    {
                        await GetData();
                    });
            _refreshTimer.Start();
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }
    
    #endregion

    #region Commands

    [RelayCommand()]
    public void ClearNewPostPhoto()
    {
        try
        {
            _newPostPhotoBytes = null;

            NewPostPhotoUri = string.Empty;
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    [RelayCommand()]
    public async Task Refresh()
    {
        try
        {
            // GetData checks IsBusy again, so this early check only skips the call.
            if (IsBusy)
                return;

            await GetData(reloadList: false, showRefreshIndicator: true);
        }
        catch (Exception e)
        {
            e.LogException();
        }
    }

    #endregion

}
