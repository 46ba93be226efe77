using Mopups.Pages;

namespace EvdeTo.Views.WelcomePage;

/// <summary>
/// Shows the selected event's welcome image; the dashboard opens it once per event and closes it.
/// </summary>
public partial class WelcomeImagePage : PopupPage
{
    public WelcomeImagePage()
    {
        InitializeComponent();
    }
}
