/*
 * Shows the selected event's extra information as HTML in a web view when the page is built,
 * logging any failure rather than letting construction throw.
 */
using EvdeTo.Helpers.Extensions;
using EvdeTo.Helpers;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.MoreInfo;

public partial class MoreInfoPage : BaseContentPage {
    #region Constructors

    public MoreInfoPage() : base(true) {
        try {
            // Required call to initialize XAML components.
            this.InitializeComponent();
            // The shared selected-event instance must already hold event info before this page is
            // created.
            this.MoreInfoWebView.Source = new HtmlWebViewSource { Html = SelectedEventHelper.Instance.EventInfo.MoreInfo };
        }
        catch (Exception ex) {
            ex.LogException();
        }
    }

    #endregion
}
