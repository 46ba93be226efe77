/*
 * Builds one attendee row from the API attendee model and derives the values that the attendee
 * list sorts, groups and shows by. The selected event's settings decide whether names are ordered
 * by first or last name. The group label reads that setting once, at construction, while
 * FullNameForList reads it again on every access.
 */
using System;
using Jolly.Eventleaf.Api.Models.Guide;
using EvdeTo.Helpers.Extensions;
using EvdeTo.Helpers;

namespace EvdeTo.ViewModel.Event.AttendeeList
{
    public class AttendeeListItemViewModel
    {
        public AttendeeListItemViewModel() { }

        public AttendeeListItemViewModel(EventAttendeeListItemModel apiEventAttendee)
        {
            try
            {
                if (apiEventAttendee == null)
                {
                    return;
                }

                RegistrationId = apiEventAttendee.RegistrationId;
                UserId = apiEventAttendee.UserId;
                FirstName = apiEventAttendee.FirstName;
                LastName = apiEventAttendee.LastName;
                Email = apiEventAttendee.Email;
                Organization = apiEventAttendee.Organization;
                Title = apiEventAttendee.Title;
                Website = apiEventAttendee.Website;
                // Must follow the FirstName and LastName assignments it reads. The label is the
                // upper-cased first letter of the sort name, for example "S" for last name "smith"
                // under last-name sorting, and empty when that name is null or empty.
                GroupLabel = SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName ? (string.IsNullOrEmpty(FirstName) ? string.Empty : FirstName[0].ToString().ToUpper()) : (string.IsNullOrEmpty(LastName) ? string.Empty : LastName[0].ToString().ToUpper());
                PhotoUri = apiEventAttendee.PhotoUri;
                ShareProfile = apiEventAttendee.ShareProfile;
                RegistrationTypeIncludedInAttendeeList = apiEventAttendee.RegistrationTypeIncludedInAttendeeList;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        public int RegistrationId { get; set; }
        public int? UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Organization { get; set; }
        public string Title { get; set; }
        public string GroupLabel { get; set; }
        public string Website { get; set; }
        public string PhotoUri { get; set; }
        public bool ShareProfile { get; set; }
        public bool RegistrationTypeIncludedInAttendeeList { get; set; }

        public string FullNameString => FirstName + " " + LastName;
        /// <summary>
        /// Gives "Smith, Ann" under last-name sorting and "Ann Smith" under first-name sorting.
        /// </summary>
        public string FullNameForList => !SelectedEventHelper.Instance.EventInfo.SortAttendeesByFirstNameLastName ? LastName + ", " + FirstName : FirstName + " " + LastName;
    }
}
