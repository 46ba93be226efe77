using EvdeTo.Views.Shared;
using Microsoft.Maui.Controls.Xaml;

namespace EvdeTo.Views.Event.Sessions;

[XamlFilePath("Views\\Event\\Sessions\\SessionListPage.xaml")]
public partial class SessionListPage : BaseContentPage
{
}
