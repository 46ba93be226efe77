using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Shared;
using EvdeTo.Views.Shared;
using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.Views.Event.Shared;

/// <summary>
/// Shows a PDF document (session or exhibitor document, floor plan): the file is fetched to the
/// local folder and handed to the web view.
/// </summary>
public partial class ViewPdfPage : BaseContentPage
{
    public ViewPdfPage(DocumentModel documentModel) : base(true)
    {
        try
        {
            InitializeComponent();
            var viewModel = new ViewDocumentViewModel(documentModel);
            viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = viewModel;
            App.AppDispatcher.DispatchAsync(async () =>
            {
                if (await viewModel.LoadDocument())
                {
                    PdfWebView.Source = viewModel.DocumentLocalUri;
                    return;
                }

                ShowErrorMessage(Strings.NotAvailableTitle, Strings.DocumentNotAvailable);
            });
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
