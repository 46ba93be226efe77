/*
 * Gives the page a parameterless constructor that only builds its XAML-defined content.
 */
using EvdeTo.ViewModel.Event.Questions;
using EvdeTo.Views.Shared;
using Microsoft.Maui.Controls.Xaml;

namespace EvdeTo.Views.Event.Questions;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ModerateQuestionsPage : BaseContentPage
{
    public ModerateQuestionsPage()
    {
        // Creates the named XAML elements, so they are null before this call.
        InitializeComponent();
    }
}
