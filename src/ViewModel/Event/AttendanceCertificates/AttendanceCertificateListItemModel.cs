/*
 * Builds a display row for an attendance certificate from its API model, copying the identifiers,
 * title and check-in flag and turning the start and end dates into one formatted range in the
 * user's language.
 */
using System;
using Jolly.Eventleaf.Api.Models.Guide;
using EvdeTo.Helpers.Extensions;
using EvdeTo.Helpers;

namespace EvdeTo.ViewModel.Event.AttendanceCertificates
{
    public class AttendanceCertificateListItemModel
    {
        public int EventId { get; set; }
        public int? SessionId { get; set; }
        public string Title { get; set; }
        public string FormattedDateRange { get; set; }
        public bool IsCheckedIn { get; set; }

        public AttendanceCertificateListItemModel() { }

        public AttendanceCertificateListItemModel(AttendanceCertificateListItemApiModel apiModel)
        {
            try
            {
                // A null API model leaves every property at its default rather than throwing.
                if (apiModel == null)
                {
                    return;
                }

                EventId = apiModel.EventId;
                SessionId = apiModel.SessionId;
                Title = apiModel.Title;
                IsCheckedIn = apiModel.IsCheckedIn;

                // The range is formatted only when both dates are present; if either is missing,
                // FormattedDateRange stays null.
                if (apiModel.StartDate.HasValue && apiModel.EndDate.HasValue)
                {
                    FormattedDateRange = DateTimeHelper.FormatSessionDateTimeSummaryForDisplay(apiModel.StartDate.Value, apiModel.EndDate.Value, SettingsHelper.Instance.LanguageId);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
