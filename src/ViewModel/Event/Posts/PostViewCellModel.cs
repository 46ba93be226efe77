/*
 * Holds the display data for one event post, copied from an API post model, with a fallback poster
 * name, a local-time date string and a delete-button rule that also checks the selected event's
 * user profile.
 */
using System;

using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.Posts
{
    public class PostViewCellModel
    {
        public PostViewCellModel()
        {
        }

        public PostViewCellModel(EventPostApiModel apiModel)
        {
            PostId = apiModel.PostId;
            EventId = apiModel.EventId;
            // A null, empty or whitespace-only name falls back to the poster's email, so " " shows
            // the email.
            PostedByName = string.IsNullOrWhiteSpace(apiModel.PostedByName) ? apiModel.PostedByEmail : apiModel.PostedByName;
            PostedByEmail = apiModel.PostedByEmail;
            PostText = apiModel.PostText;
            PostPhotoUri = apiModel.PostImageUri;
            PostedByCurrentAppUser = apiModel.PostedByCurrentAppUser;
            CurrentUserCanDeletePost = apiModel.CurrentUserCanDeletePost;
            DatePostedInLocalTime = apiModel.AddedOn.ToLocalTime();
            // Computed once here, so later changes to DatePostedInLocalTime leave this string
            // stale.
            DatePostedDisplayString = DatePostedInLocalTime.ToString("M/dd/yyyy h:mm tt", LocalizedResources.Strings.Culture);
        }

        public int PostId { get; set; }

        public int EventId { get; set; }

        public string PostedByName { get; set; }
        public string PostedByEmail { get; set; }
        public string PostText { get; set; }
        public string PostPhotoUri { get; set; }

        public bool PostedByCurrentAppUser { get; set; }
        public bool CurrentUserCanDeletePost { get; set; }

        /// <summary>
        /// The API constructor never sets this, so it stays null unless assigned.
        /// </summary>
        public string ProfilePhotoUri { get; set; }

        public DateTime DatePostedInLocalTime { get; set; }
        public string DatePostedDisplayString { get; set; }

        public bool ShowDeleteButton
        {
            get
            {
                // Recomputed on each read; when CurrentUserCanDeletePost is true, the profile is
                // never consulted.
                return CurrentUserCanDeletePost
                    || Helpers.SelectedEventHelper.Instance.UserProfile.IsCloudUser
                    || Helpers.SelectedEventHelper.Instance.UserProfile.IsCustomerUser;
            }
        }
    }
}
