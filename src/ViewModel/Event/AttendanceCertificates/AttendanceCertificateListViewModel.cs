/*
 * Loads attendance certificates from GuideApiClient into bindable properties and turns one
 * certificate's bytes into a local file location. GetData schedules the fetch on the app
 * dispatcher without awaiting it. It then fills the event certificate and session list, whose
 * generated setters also notify the computed flags. GetCertificateFile fetches one certificate,
 * writes it through CommonHelper and returns the location, or null on any failure. Both methods
 * hold IsBusy true while working and reset it in finally blocks.
 */
using Jolly.Eventleaf.Api.Models.Guide;
using Jolly.Eventleaf.Api.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Shared;
using System.Collections.ObjectModel;

namespace EvdeTo.ViewModel.Event.AttendanceCertificates;

public partial class AttendanceCertificateListViewModel : BaseViewModel
{
    #region Observable Properties

    /// <summary>
    /// Setting this through the generated property also notifies both dependent flags, so bindings
    /// on them refresh.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowEventAttendanceCertificate))]
    [NotifyPropertyChangedFor(nameof(IsAnyCertificatePresent))]
    private AttendanceCertificateListItemModel _eventAttendanceCertificate;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowSessionCertificates))]
    [NotifyPropertyChangedFor(nameof(IsAnyCertificatePresent))]
    private ObservableCollection<AttendanceCertificateListItemModel> _sessionAttendanceCertificates;

    #endregion

    #region Computed Properties

    public bool ShowEventAttendanceCertificate => EventAttendanceCertificate != null;

    /// <summary>
    /// A null collection and an empty one both give false here.
    /// </summary>
    public bool ShowSessionCertificates => SessionAttendanceCertificates?.Any() == true;

    public bool IsAnyCertificatePresent => ShowEventAttendanceCertificate || ShowSessionCertificates;

    #endregion
    public void GetData()
    {
        try
        {
            IsBusy = true;
            // GetData returns before this work runs, so the outer catch sees only scheduling
            // errors and the inner finally clears IsBusy.
            App.AppDispatcher.DispatchAsync(async () =>
            {
                try
                {
                var result = await GuideApiClient.GetAttendanceCertificatesForRegistrant();
                if (result?.Data == null || result.ResultCode != ResultCodes.Ok)
                {
                    // A missing result is reported as UnHandledException.
                    var resultCode = result?.ResultCode ?? ResultCodes.UnHandledException;
                    GeneralErrorApiResultHandle(resultCode);
                    return;
                }

                var data = result.Data;
                // A null event certificate leaves any earlier value in place.
                if (data.EventCertificate != null)
                {
                    EventAttendanceCertificate = new AttendanceCertificateListItemModel(data.EventCertificate);
                }

                if (data.SessionCertificates == null || !data.SessionCertificates.Any())
                {
                    // An empty collection rather than null, so bindings get a list while
                    // ShowSessionCertificates stays false.
                    SessionAttendanceCertificates = new ObservableCollection<AttendanceCertificateListItemModel>();
                    return;
                }

                var sessionCertificates = new List<AttendanceCertificateListItemModel>();
                foreach (var certificate in data.SessionCertificates)
                {
                    // Null entries are dropped, so three entries with one null yield two items.
                    if (certificate == null)
                        continue;

                    sessionCertificates.Add(new AttendanceCertificateListItemModel(certificate));
                }

                // Built in one go so the view gets a single change notification.
                SessionAttendanceCertificates = new ObservableCollection<AttendanceCertificateListItemModel>(sessionCertificates);
                }
                catch (Exception ex)
                {
                    ex.LogException();
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }
        catch (Exception ex)
        {
            ex.LogException();
            IsBusy = false;
        }
    }

    public async Task<string> GetCertificateFile(int? sessionId)
    {
        try
        {
            IsBusy = true;
            // Fetch the certificate byte array from the API based on sessionId
            var result = await GuideApiClient.GetAttendanceCertificate(sessionId);
            if (result == null || result.ResultCode != ResultCodes.Ok || result.Data == null)
            {
                return null;
            }

            var certificateData = result.Data;
            if (certificateData == null)
            {
                return null;
            }

            var certificateUri = await CommonHelper.FetchPdfFileFromBytesAsync(certificateData.FileByteArray, certificateData.CertificateName);
            // Only Android gets the stripped form; other platforms receive the helper's value
            // unchanged.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                certificateUri = CommonHelper.StripFileUriPrefix(certificateUri);
            };
            return certificateUri;
        }
        catch (Exception ex)
        {
            ex.LogException();
            return null;
        }
        finally
        {
            // Runs after every return too, including the early nulls.
            IsBusy = false;
        }
    }
}
