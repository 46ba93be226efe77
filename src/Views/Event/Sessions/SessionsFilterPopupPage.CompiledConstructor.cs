/*
 * Constructs a popup page whose XAML is compiled at build time.
 */
using EvdeTo.ViewModel.Event.Sessions;
using Microsoft.Maui.Controls.Xaml;
using Mopups.Pages;

namespace EvdeTo.Views.Event.Sessions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SessionsFilterPopupPage : PopupPage
    {
        public SessionsFilterPopupPage()
        {
            // Builds the page's elements from its XAML, so they exist only after this call.
            InitializeComponent();
        }
    }
}
