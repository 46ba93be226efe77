/*
 * Builds the draft poll page in code, binding a scrolling form and a footer save button to a new
 * view model, with a success overlay and busy indicator spanning both root rows. Tapping
 * add-option opens a text popup and adds the typed answer and any selected sample answers to the
 * view model.
 */
using CommunityToolkit.Maui.Views;
using EvdeTo.Controls;
using EvdeTo.Helpers;
using EvdeTo.Models;
using EvdeTo.Resources;
using EvdeTo.ViewModel.Event.Polls;
using EvdeTo.Views.Shared;
using Jolly.Eventleaf.Api.Models;

namespace EvdeTo.Views.Event.Polls;

public partial class ModeratorDraftPollPage : BaseContentPage
{
    /// <summary>
    /// Looks keys up only in the app-wide resources, not this page's.
    /// </summary>
    private static object FindResource(string key) => Application.Current!.Resources[key];

    private void InitializeComponent()
    {
        var viewModel = new ModeratorDraftPollViewModel();

        SetBinding(TitleProperty, new Binding(nameof(ModeratorDraftPollViewModel.SessionTitle)));
        SetValue(BackgroundColorProperty, FindResource("EventPageBackgroundColor"));
        HideSoftInputOnTapped = true;
        BindingContext = viewModel;

        var rootGrid = new Grid
        {
            RowDefinitions = { new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Auto) }
        };

        var scrollView = new ScrollView
        {
            VerticalOptions = LayoutOptions.Fill,
            HorizontalOptions = LayoutOptions.Fill
        };
        Grid.SetRow(scrollView, 0);

        var contentGrid = new Grid
        {
            Padding = new Thickness(0),
            RowSpacing = 5,
            RowDefinitions = { new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Auto) }
        };

        var formLayout = new VerticalStackLayout
        {
            Margin = new Thickness(20, 20, 20, 40),
            HorizontalOptions = LayoutOptions.Fill,
            Spacing = 40,
            VerticalOptions = LayoutOptions.Fill
        };
        Grid.SetRow(formLayout, 0);

        // Header with action links, title and description
        var headerLayout = new VerticalStackLayout
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill
        };

        var actionButtonsLayout = new HorizontalStackLayout
        {
            HorizontalOptions = LayoutOptions.End,
            Spacing = 20
        };
        actionButtonsLayout.SetBinding(IsVisibleProperty, new Binding(nameof(ModeratorDraftPollViewModel.ShowActionButtons)));

        var postLabel = new Label
        {
            FontSize = 14,
            HorizontalOptions = LayoutOptions.End,
            HorizontalTextAlignment = TextAlignment.End,
            Style = (Style)FindResource("ActionLinkButtonLabelStyle")
        };
        postLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)FindResource("StringToUpperConverter"), converterParameter: EvdeTo.LocalizedResources.Strings.Post));
        var postTap = new TapGestureRecognizer();
        postTap.Tapped += PostPoll_Tapped;
        postLabel.GestureRecognizers.Add(postTap);
        actionButtonsLayout.Children.Add(postLabel);

        var deleteLabel = new Label
        {
            FontSize = 14,
            HorizontalOptions = LayoutOptions.End,
            HorizontalTextAlignment = TextAlignment.End,
            Style = (Style)FindResource("ActionLinkButtonLabelStyle"),
            TextColor = Colors.Red
        };
        deleteLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)FindResource("StringToUpperConverter"), converterParameter: EvdeTo.LocalizedResources.Strings.Delete));
        var deleteTap = new TapGestureRecognizer();
        deleteTap.Tapped += DeletePoll_Tapped;
        deleteLabel.GestureRecognizers.Add(deleteTap);
        actionButtonsLayout.Children.Add(deleteLabel);

        headerLayout.Children.Add(actionButtonsLayout);

        var titleLabel = new Label { Style = (Style)FindResource("TitleTextStyle") };
        titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(ModeratorDraftPollViewModel.PageTitle)));
        headerLayout.Children.Add(titleLabel);

        headerLayout.Children.Add(new Label
        {
            Style = (Style)FindResource("AccentTextStyle"),
            Text = EvdeTo.LocalizedResources.Strings.NewPollDescription
        });

        formLayout.Children.Add(headerLayout);

        // Question
        var questionLayout = new VerticalStackLayout
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Start
        };
        questionLayout.Children.Add(new Label
        {
            Style = (Style)FindResource("FieldCaptionStyle"),
            Text = EvdeTo.LocalizedResources.Strings.Question
        });
        var questionEntry = new Entry { Style = (Style)FindResource("FieldValueEntryStyle") };
        questionEntry.SetBinding(Entry.TextProperty, new Binding(nameof(ModeratorDraftPollViewModel.PollQuestion)));
        questionLayout.Children.Add(questionEntry);
        formLayout.Children.Add(questionLayout);

        // Answer type
        var answerTypeLayout = new VerticalStackLayout
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Start
        };
        answerTypeLayout.Children.Add(new Label
        {
            Style = (Style)FindResource("FieldCaptionStyle"),
            Text = EvdeTo.LocalizedResources.Strings.AnswerType
        });
        var answerTypePicker = new Picker
        {
            ItemDisplayBinding = new Binding(nameof(PollQuestionTypeModel.DisplayName)),
            Style = (Style)FindResource("FieldValuePickerStyle")
        };
        answerTypePicker.SetBinding(Picker.ItemsSourceProperty, new Binding(nameof(ModeratorDraftPollViewModel.AllQuestionTypes)));
        answerTypePicker.SetBinding(Picker.SelectedItemProperty, new Binding(nameof(ModeratorDraftPollViewModel.SelectedQuestionType)));
        answerTypeLayout.Children.Add(answerTypePicker);
        formLayout.Children.Add(answerTypeLayout);

        // Answer options
        var answerOptionsSection = new VerticalStackLayout { HorizontalOptions = LayoutOptions.Fill };
        answerOptionsSection.SetBinding(IsVisibleProperty, new Binding(nameof(ModeratorDraftPollViewModel.ShowAnswerOptions)));
        answerOptionsSection.Children.Add(new Label
        {
            Style = (Style)FindResource("FieldCaptionStyle"),
            Text = EvdeTo.LocalizedResources.Strings.AnswerOptions
        });
        answerOptionsSection.Children.Add(new Label
        {
            Style = (Style)FindResource("AccentTextStyle"),
            Text = EvdeTo.LocalizedResources.Strings.TwoOptionsRequired
        });

        var answerOptionsList = new VerticalStackLayout
        {
            Margin = new Thickness(0),
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Start
        };
        answerOptionsList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding(nameof(ModeratorDraftPollViewModel.AnswerOptions)));
        answerOptionsList.SetBinding(IsVisibleProperty, new Binding(nameof(ModeratorDraftPollViewModel.AnswerOptions), converter: (IValueConverter)FindResource("EmptyListVisibilityConverter")));
        BindableLayout.SetItemTemplate(answerOptionsList, new DataTemplate(new AnswerOptionRowTemplate { root = this }.LoadDataTemplate));
        answerOptionsSection.Children.Add(answerOptionsList);

        var addOptionBorder = new Border
        {
            Margin = new Thickness(0, 10, 0, 30),
            Style = (Style)FindResource("BorderButtonStyle")
        };
        var addOptionTap = new TapGestureRecognizer();
        addOptionTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        addOptionTap.Tapped += AddOptions_Clicked;
        addOptionBorder.GestureRecognizers.Add(addOptionTap);

        var addOptionIconSpan = new Span { Text = FontAwesomeGlyphs.Plus };
        addOptionIconSpan.SetValue(Span.FontFamilyProperty, FindResource("FontAwesomeRegular"));
        var addOptionTextSpan = new Span();
        addOptionTextSpan.SetBinding(Span.TextProperty, new Binding(".", converter: (IValueConverter)FindResource("StringToUpperConverter"), converterParameter: EvdeTo.LocalizedResources.Strings.AddOption));
        addOptionBorder.Content = new Label
        {
            Style = (Style)FindResource("BorderButtonLabelStyle"),
            FormattedText = new FormattedString
            {
                Spans = { addOptionIconSpan, new Span { Text = " " }, addOptionTextSpan }
            }
        };
        answerOptionsSection.Children.Add(addOptionBorder);

        var otherOptionGrid = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) }
        };
        var otherOptionLabel = new Label
        {
            LineBreakMode = LineBreakMode.WordWrap,
            Style = (Style)FindResource("FieldCaptionStyle"),
            Text = EvdeTo.LocalizedResources.Strings.IncludeOtherOption,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(otherOptionLabel, 0);
        otherOptionGrid.Children.Add(otherOptionLabel);

        var otherOptionSwitch = new NoTextSwitch
        {
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(otherOptionSwitch, 1);
        otherOptionSwitch.SetBinding(Switch.IsToggledProperty, new Binding(nameof(ModeratorDraftPollViewModel.IncludeOtherOption), BindingMode.TwoWay));
        otherOptionSwitch.SetValue(NoTextSwitch.TextOffProperty, EvdeTo.LocalizedResources.Strings.Off);
        otherOptionSwitch.SetValue(NoTextSwitch.TextOnProperty, EvdeTo.LocalizedResources.Strings.On);
        otherOptionGrid.Children.Add(otherOptionSwitch);
        answerOptionsSection.Children.Add(otherOptionGrid);

        formLayout.Children.Add(answerOptionsSection);

        // Default answer
        var defaultAnswerLayout = new VerticalStackLayout
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Start
        };
        defaultAnswerLayout.SetBinding(IsVisibleProperty, new Binding(nameof(ModeratorDraftPollViewModel.ShowDefaultOptionSelectionOption)));
        defaultAnswerLayout.Children.Add(new Label
        {
            Style = (Style)FindResource("FieldCaptionStyle"),
            Text = EvdeTo.LocalizedResources.Strings.DefaultAnswer
        });
        var defaultAnswerPicker = new Picker
        {
            ItemDisplayBinding = new Binding("."),
            Style = (Style)FindResource("FieldValuePickerStyle")
        };
        defaultAnswerPicker.SetBinding(IsEnabledProperty, new Binding(nameof(ModeratorDraftPollViewModel.AnswerOptions), converter: (IValueConverter)FindResource("EmptyListVisibilityConverter")));
        defaultAnswerPicker.SetBinding(Picker.ItemsSourceProperty, new Binding(nameof(ModeratorDraftPollViewModel.DefaultAnswerOptions)));
        defaultAnswerPicker.SetBinding(Picker.SelectedItemProperty, new Binding(nameof(ModeratorDraftPollViewModel.DefaultAnswer)));
        defaultAnswerLayout.Children.Add(defaultAnswerPicker);
        formLayout.Children.Add(defaultAnswerLayout);

        contentGrid.Children.Add(formLayout);

        // Footer with error message and save button
        var footerLayout = new VerticalStackLayout
        {
            Padding = new Thickness(0),
            BackgroundColor = Colors.Transparent
        };
        Grid.SetRow(footerLayout, 1);
        footerLayout.SetBinding(IsVisibleProperty, new Binding(nameof(ModeratorDraftPollViewModel.IsBusy), converter: (IValueConverter)FindResource("InverseBoolConverter")));

        var submitFailedLabel = new Label
        {
            FontSize = 20,
            HorizontalTextAlignment = TextAlignment.Center
        };
        submitFailedLabel.SetBinding(IsVisibleProperty, new Binding(nameof(ModeratorDraftPollViewModel.SubmitFailedMessage), converter: (IValueConverter)FindResource("IsTextVisibleConverter")));
        submitFailedLabel.SetBinding(Label.TextProperty, new Binding(nameof(ModeratorDraftPollViewModel.SubmitFailedMessage)));
        submitFailedLabel.SetValue(Label.TextColorProperty, FindResource("ErrorTextColor"));
        footerLayout.Children.Add(submitFailedLabel);

        var saveButton = new Button();
        saveButton.Clicked += SaveButton_OnClicked;
        saveButton.Style = (Style)FindResource("FullWidthButton");
        saveButton.SetBinding(Button.TextProperty, new Binding(nameof(ModeratorDraftPollViewModel.SaveButtonCaption)));
        footerLayout.Children.Add(saveButton);

        contentGrid.Children.Add(footerLayout);

        scrollView.Content = contentGrid;
        rootGrid.Children.Add(scrollView);

        // Success overlay
        var successGrid = new Grid
        {
            BackgroundColor = Colors.White,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill
        };
        Grid.SetRow(successGrid, 0);
        Grid.SetRowSpan(successGrid, 2);
        successGrid.SetBinding(IsVisibleProperty, new Binding(nameof(ModeratorDraftPollViewModel.ShowActionSuccessfulMessage)));

        var successImage = new SvgCachedImageTinted
        {
            HeightRequest = 80,
            HorizontalOptions = LayoutOptions.Center,
            Source = Images.CheckCircle,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 80
        };
        successImage.SetValue(SvgCachedImageTinted.TintColorProperty, FindResource("SuccessScreenBackgroundColor"));
        successGrid.Children.Add(successImage);
        rootGrid.Children.Add(successGrid);

        var busyIndicator = new BusyIndicator();
        Grid.SetRow(busyIndicator, 0);
        Grid.SetRowSpan(busyIndicator, 2);
        busyIndicator.SetBinding(BusyIndicator.IsBusyProperty, new Binding(nameof(ModeratorDraftPollViewModel.IsBusy)));
        rootGrid.Children.Add(busyIndicator);

        Content = rootGrid;
    }

    private async void AddOptions_Clicked(object? sender, TappedEventArgs e)
    {
        await AddNewOption();
    }

    private async Task AddNewOption()
    {
        var tmpVm = BindingContext as ModeratorDraftPollViewModel;
        var result = await this.ShowPopupAsync(new TextPopup("", EvdeTo.LocalizedResources.Strings.NewPollOption, EvdeTo.LocalizedResources.Strings.AddOption, EvdeTo.LocalizedResources.Strings.Cancel, [new PollOptionSample(){Answer = "answer1"}, new PollOptionSample(){Answer = "answer2"}], "Answer", 
            showCheckbox:true, checkboxCaptionText:EvdeTo.LocalizedResources.Strings.AddAnotherOption, checkboxChecked:false, listItemDataTemplate:tmpVm?.DefaultAnswerOptionsDataTemplate));
        if(result.PerformedOK)
        {
            if (!String.IsNullOrEmpty(result.Text))
            {
                // Answers already present are skipped, so repeated text adds nothing.
                if (tmpVm != null && tmpVm.AnswerOptions?.Contains(result.Text)==false)
                {
                    tmpVm.AddOption(result.Text);
                }
                foreach (var item in result.DefaultAnswerOptionSelected??[])
                {
                    if (tmpVm != null && tmpVm.AnswerOptions?.Contains(item.Answer)==false)
                    {
                        tmpVm.AddOption(item.Answer);
                    }
                }
            }
            // While the add-another checkbox stays checked, the popup reopens through recursion.
            if(result.ShowAgain==true)
            {
                await AddNewOption();
            }

        }
    }
}
