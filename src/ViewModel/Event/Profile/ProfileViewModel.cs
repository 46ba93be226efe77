/*
 * Edits the signed-in attendee's profile for the selected event. GetData fetches it by the stored
 * email, keeps it in _profile and in the shared SelectedEventHelper.UserProfile, and copies each
 * field into a bindable property. SaveProfile builds an edited copy of _profile, sends it only
 * when its JSON differs, and on success makes that copy the new baseline. UpdateProfileImage
 * uploads or removes the photo and writes the returned value into PhotoUri, _profile and the
 * shared profile. GetData and UpdateProfileImage both set IsBusy, so SaveProfile does nothing
 * while either is running.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using Jolly.Eventleaf.Api.Models;
using Jolly.Eventleaf.Api.Models.Guide;
using Newtonsoft.Json;

namespace EvdeTo.ViewModel.Event.Profile;

public partial class ProfileViewModel : BaseViewModel
{
    /// <summary>
    /// The profile as the server last stored it; SaveProfile sends only when the fields differ.
    /// </summary>
    private AttendeeModel? _profile;

    [ObservableProperty]
    private string? _firstName;

    [ObservableProperty]
    private string? _lastName;

    [ObservableProperty]
    private string? _organization;

    [ObservableProperty]
    private string? _title;

    [ObservableProperty]
    private string? _email;

    [ObservableProperty]
    private string? _phone;

    [ObservableProperty]
    private string? _website;

    [ObservableProperty]
    private string? _aboutMe;

    [ObservableProperty]
    private string? _facebookHandle;

    [ObservableProperty]
    private string? _linkedInHandle;

    [ObservableProperty]
    private string? _twitterHandle;

    [ObservableProperty]
    private string? _photoUri;

    [ObservableProperty]
    private bool _shareProfile;

    [ObservableProperty]
    private string? _firstNameValidationError;

    [ObservableProperty]
    private string? _lastNameValidationError;

    [ObservableProperty]
    private bool _showSavedIndicator;

    [ObservableProperty]
    private bool _showActionSuccessfulMessage;

    /// <summary>
    /// Loads the signed-in user's profile for the selected event; IsLoaded is set even when the
    /// fetch fails.
    /// </summary>
    public async void GetData()
    {
        try
        {
            IsBusy = true;
            // A missing stored email is sent as an empty string.
            var email = SettingsHelper.Instance.Email ?? "";
            var result = await Task.Run(() => GuideApiClient.GetAttendee(email));
            // Both a non-null Data and a Success code are needed. The pattern also binds profile
            // for the assignments below.
            if (result?.Data is not { } profile || result.ResultCode != ResultCodes.Success)
            {
                GeneralErrorApiResultHandle(result?.ResultCode, email);
                return;
            }

            // Chained assignment, so after a load the baseline and the shared profile are the same
            // object.
            _profile = SelectedEventHelper.Instance.UserProfile = profile;
            FirstName = profile.FirstName;
            LastName = profile.LastName;
            Organization = profile.Organization;
            Title = profile.Title;
            Email = profile.Email;
            Phone = profile.Phone;
            Website = profile.Website;
            AboutMe = profile.AboutMe;
            FacebookHandle = profile.FacebookHandle;
            LinkedInHandle = profile.LinkedInHandle;
            TwitterHandle = profile.TwitterHandle;
            PhotoUri = profile.PhotoUri;
            ShareProfile = profile.ShareProfile;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsLoaded = true;
            IsBusy = false;
        }
    }

    /// <summary>
    /// Runs when a field loses focus or sharing is toggled. First and last name are required; a
    /// saved change shows the Saved badge and reloads the cached profile and attendee list.
    /// </summary>
    public async void SaveProfile()
    {
        try
        {
            // _profile is null until a load succeeds, so nothing can be saved before then.
            if (_profile == null || IsBusy)
            {
                return;
            }

            // A name that is only whitespace counts as empty. Both errors are set before returning
            // so each field shows its own message.
            FirstNameValidationError = string.IsNullOrWhiteSpace(FirstName) ? Strings.RequiredField : null;
            LastNameValidationError = string.IsNullOrWhiteSpace(LastName) ? Strings.RequiredField : null;
            if (FirstNameValidationError != null || LastNameValidationError != null)
            {
                return;
            }

            // The JSON round trip makes a deep copy, so edits don't touch _profile before the
            // server accepts them. Fields not set below, including Email and PhotoUri, keep their
            // stored values.
            var attendee = JsonConvert.DeserializeObject<AttendeeModel>(JsonConvert.SerializeObject(_profile))!;
            attendee.FirstName = FirstName?.Trim();
            attendee.LastName = LastName?.Trim();
            attendee.Organization = Organization;
            attendee.Title = Title;
            attendee.Phone = Phone;
            attendee.Website = Website;
            attendee.AboutMe = AboutMe;
            attendee.FacebookHandle = FacebookHandle;
            attendee.LinkedInHandle = LinkedInHandle;
            attendee.TwitterHandle = TwitterHandle;
            attendee.ShareProfile = ShareProfile;
            // Comparing the serialised JSON of both objects detects an unchanged profile. For
            // example, if the stored first name is "Ann" and the field holds " Ann", trimming
            // makes both equal, so no request is sent.
            if (JsonConvert.SerializeObject(attendee) == JsonConvert.SerializeObject(_profile))
            {
                return;
            }

            IsBusy = true;
            var result = await Task.Run(() => GuideApiClient.UpdateAttendee(attendee));
            if (result?.ResultCode != ResultCodes.Success)
            {
                GeneralErrorApiResultHandle(result?.ResultCode, _profile.Email ?? "");
                return;
            }

            // The baseline moves to the saved copy before the reload, so later saves compare
            // against what the server accepted.
            _profile = attendee;
            // The shared profile is fetched again; when that fetch gives no data, the copy that
            // was sent is used instead.
            SelectedEventHelper.Instance.UserProfile = await Task.Run(() => GuideApiClient.GetAttendee(attendee.Email ?? "")?.Data) ?? attendee;
            SelectedEventHelper.Instance.ReloadAttendeeList();
            ShowSavedIndicator = true;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Sends the photo at the given path, or removes the photo when the path is null.
    /// </summary>
    public async void UpdateProfileImage(string? photoPath)
    {
        try
        {
            IsBusy = true;
            // The file is read inside Task.Run so it stays off the UI thread too. A null path
            // sends null, which removes the photo.
            var result = await Task.Run(() => GuideApiClient.UpdateProfileImage(photoPath == null ? null : File.ReadAllBytes(photoPath)));
            if (result?.ResultCode != ResultCodes.Success)
            {
                GeneralErrorApiResultHandle(result?.ResultCode);
                return;
            }

            // The returned Data is written to all three places so the view, the baseline and the
            // shared profile agree.
            PhotoUri = result.Data;
            if (_profile != null)
            {
                _profile.PhotoUri = result.Data;
            }

            if (SelectedEventHelper.Instance.UserProfile is { } userProfile)
            {
                userProfile.PhotoUri = result.Data;
            }

            SelectedEventHelper.Instance.ReloadAttendeeList();
            // Busy is cleared before the 2000 ms success message so the busy indicator doesn't
            // show over it.
            IsBusy = false;
            ShowActionSuccessfulMessage = true;
            await Task.Delay(2000);
            ShowActionSuccessfulMessage = false;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
        finally
        {
            IsBusy = false;
        }
    }
}
