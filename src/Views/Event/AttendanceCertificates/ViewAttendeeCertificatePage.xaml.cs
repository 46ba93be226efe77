using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Shared;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.AttendanceCertificates;

/// <summary>
/// Shows the event's (null sessionId) or a session's attendance certificate: the saved PDF is
/// handed to the web view; otherwise the view model's message says why there is none.
/// </summary>
public partial class ViewAttendeeCertificatePage : BaseContentPage
{
    public ViewAttendeeCertificatePage(int? sessionId) : base(true)
    {
        try
        {
            InitializeComponent();
            var viewModel = new ViewAttendanceCertificateViewModel(sessionId);
            viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = viewModel;
            App.AppDispatcher.DispatchAsync(async () =>
            {
                if (await viewModel.LoadCertificate())
                {
                    CertificateWebView.Source = viewModel.CertificateLocalUri;
                }
            });
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
