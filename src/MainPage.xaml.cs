/*
 * Content page code-behind whose constructor only builds its XAML-declared interface.
 */
namespace EvdeTo
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
