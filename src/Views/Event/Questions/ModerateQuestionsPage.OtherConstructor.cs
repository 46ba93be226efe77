/*
 * Builds the question-moderation screen in code: a status picker, a Q&A toggle button, a
 * pull-to-refresh question list, a fallback Refresh button and a busy indicator, stacked in a
 * four-row grid. Every control is bound by property name to a ModerateQuestionsViewModel, and no
 * BindingContext is set here, so the bindings resolve only once one is assigned.
 */
using CommunityToolkit.Maui.Converters;
using EvdeTo.ViewModel.Event.Questions;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Questions;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ModerateQuestionsPage : BaseContentPage
{
    public ModerateQuestionsPage()
    {
        var statusPicker = new Picker();
        statusPicker.SetBinding(Picker.ItemsSourceProperty, nameof(ModerateQuestionsViewModel.QuestionStatuses));
        // Two-way, so choosing a status writes SelectedQuestionStatus back to the view model.
        statusPicker.SetBinding(Picker.SelectedItemProperty, nameof(ModerateQuestionsViewModel.SelectedQuestionStatus), BindingMode.TwoWay);

        var toggleQuestionsButton = new Button();
        toggleQuestionsButton.SetBinding(Button.CommandProperty, nameof(ModerateQuestionsViewModel.ToggleIsQAndAOpenCommand));
        toggleQuestionsButton.SetBinding(Button.TextProperty, nameof(ModerateQuestionsViewModel.ToggleAllowQuestionsLinkText));

        var refreshView = new RefreshView();
        // Two-way, so a pull gesture sets IsRefreshing true and the view model clearing it stops
        // the spinner.
        refreshView.SetBinding(RefreshView.IsRefreshingProperty, nameof(ModerateQuestionsViewModel.IsRefreshing), BindingMode.TwoWay);

        var questionsList = new CollectionView();
        // IntToBoolConverter maps a Count of 0 to false, so an empty filtered list hides itself (3
        // items gives true).
        questionsList.SetBinding(
            VisualElement.IsVisibleProperty,
            $"{nameof(ModerateQuestionsViewModel.FilteredQuestionsList)}.Count",
            converter: new IntToBoolConverter());
        questionsList.SetBinding(ItemsView.ItemsSourceProperty, nameof(ModerateQuestionsViewModel.FilteredQuestionsList));
        refreshView.Content = questionsList;

        var refreshButton = new Button { Text = "Refresh" };
        refreshButton.SetBinding(Button.CommandProperty, nameof(ModerateQuestionsViewModel.RefreshQuestionListCommand));
        // IsEqualConverter against 0 is the exact inverse of the list's visibility, so the button
        // shows only when the list is empty.
        refreshButton.SetBinding(
            VisualElement.IsVisibleProperty,
            new Binding($"{nameof(ModerateQuestionsViewModel.FilteredQuestionsList)}.Count",
            converter: new IsEqualConverter(),
            converterParameter: 0));

        var busyIndicator = new ActivityIndicator();
        busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(ModerateQuestionsViewModel.IsBusy));

        // The star row gives the list all leftover height; the auto rows size to their controls.
        var grid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            }
        };
        grid.Add(statusPicker, 0, 0);
        grid.Add(toggleQuestionsButton, 0, 1);
        grid.Add(refreshView, 0, 2);
        grid.Add(refreshButton, 0, 3);
        // Shares row 2 with the refresh view; added later, it draws on top of the list.
        grid.Add(busyIndicator, 0, 2);

        Content = grid;
    }
}
