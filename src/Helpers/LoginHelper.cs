using System;
using Jolly.Eventleaf.Api.Models;
using EvdeTo.Helpers.Extensions;

namespace EvdeTo.Helpers
{
    public static class LoginHelper
    {
        /// <summary>
        /// This method is intended to be a wrapper around GetUserAccountStatus.  It's also intended to be
        /// completely failure-agnostic.  It will make its best effort to get anything useful, but if it
        /// fails, it just returns.  There's no reason to report a failure, so it just allows things to fail
        /// gracefully.
        /// </summary>
        public static bool RefreshSettingsTransientUserData()
        {
            try
            {
                // With no stored email there is no account to query, so the menu setting keeps its
                // previous value.
                if (string.IsNullOrEmpty(SettingsHelper.Instance.Email))
                    return false;

                var result = GuideApiClient.GetUserAccountStatus(SettingsHelper.Instance.Email);
                // On any failed or empty response the method returns before touching
                // HideMyEventsMenuItem.
                if (result?.Data == null || result.ResultCode != ResultCodes.Success)
                    return false;

                var userAccountStatusInfo = result.Data;
                var isEligibleForMyEventsListing = userAccountStatusInfo.IsRegisteredForAnyEvent ||
                                                   userAccountStatusInfo.IsModeratorForAnyEvent ||
                                                   userAccountStatusInfo.IsExhibitorForAnyEvent ||
                                                   userAccountStatusInfo.IsSpeakerForAnyEvent ||
                                                   userAccountStatusInfo.IsSponsorForAnyEvent ||
                                                   userAccountStatusInfo.IsCustomerUser;

                var hasCloudAccount = userAccountStatusInfo.IsCloudUser;
                // The menu is hidden only for a cloud user with no event role who is not a
                // customer user. For example, eligible false and cloud true hides it. A non-cloud
                // user always keeps the item.
                SettingsHelper.Instance.HideMyEventsMenuItem = !isEligibleForMyEventsListing && hasCloudAccount;
                return true;
            }
            catch (Exception ex)
            {
                ex.LogException();
                return false;
            }
        }
    }
}
