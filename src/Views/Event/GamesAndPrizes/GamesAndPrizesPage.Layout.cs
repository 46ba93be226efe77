using CommunityToolkit.Maui.Converters;
using EvdeTo.Controls;
using EvdeTo.Converters;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel;
using EvdeTo.ViewModel.Event.GamesAndPrizes;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.GamesAndPrizes;

public partial class GamesAndPrizesPage : BaseContentPage
{
    /// <summary>
    /// Builds the page in code: the user's score and place, the top three, the prizes and, from
    /// BuildHowToPlaySection, the third prize and how to play. A user who may not play sees only
    /// the message.
    /// </summary>
    private void InitializeComponent()
    {
        Title = Strings.GamesAndPrizes;
        var notEmpty = new IsStringNotNullOrEmptyConverter();

        var message = new Label();
        message.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.UserNotRegisteredMessage);
        message.SetBinding(VisualElement.IsVisibleProperty, static (GamesAndPrizesViewModel vm) => vm.UserNotRegisteredMessage, converter: notEmpty);

        // My score
        var userName = new Label { FontAttributes = FontAttributes.Bold };
        userName.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.UserName);
        var myScore = NewPointsGrid();
        var score = new Label();
        score.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.UserScore);
        AddPointsRow(myScore, 0, new Label { Text = Strings.Score }, score);
        var place = new Label();
        place.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.UserPlace);
        AddPointsRow(myScore, 1, new Label { Text = Strings.Place }, place);

        // Top three
        var topThree = NewPointsGrid();
        var firstName = new Label();
        firstName.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.FirstPlaceName);
        var firstScore = new Label();
        firstScore.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.FirstPlaceScore);
        AddPointsRow(topThree, 0, firstName, firstScore);
        var secondName = new Label();
        secondName.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.SecondPlaceName);
        var secondScore = new Label();
        secondScore.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.SecondPlaceScore);
        AddPointsRow(topThree, 1, secondName, secondScore);
        var thirdName = new Label();
        thirdName.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.ThirdPlaceName);
        var thirdScore = new Label();
        thirdScore.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.ThirdPlaceScore);
        AddPointsRow(topThree, 2, thirdName, thirdScore);

        // First and second prize; the third follows in BuildHowToPlaySection
        var prizes = NewHeading(Strings.Prizes);
        prizes.SetBinding(VisualElement.IsVisibleProperty, static (GamesAndPrizesViewModel vm) => vm.AreAnyPrizesSet);
        var firstPrizeName = new Label { FontAttributes = FontAttributes.Bold };
        firstPrizeName.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.FirstPrizeName);
        firstPrizeName.SetBinding(VisualElement.IsVisibleProperty, static (GamesAndPrizesViewModel vm) => vm.FirstPrizeName, converter: notEmpty);
        var firstPrizeDesc = new Label();
        firstPrizeDesc.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.FirstPrizeDesc);
        firstPrizeDesc.SetBinding(VisualElement.IsVisibleProperty, static (GamesAndPrizesViewModel vm) => vm.FirstPrizeDesc, converter: notEmpty);
        var secondPrizeName = new Label { FontAttributes = FontAttributes.Bold };
        secondPrizeName.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.SecondPrizeName);
        secondPrizeName.SetBinding(VisualElement.IsVisibleProperty, static (GamesAndPrizesViewModel vm) => vm.SecondPrizeName, converter: notEmpty);
        var secondPrizeDesc = new Label();
        secondPrizeDesc.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.SecondPrizeDesc);
        secondPrizeDesc.SetBinding(VisualElement.IsVisibleProperty, static (GamesAndPrizesViewModel vm) => vm.SecondPrizeDesc, converter: notEmpty);

        var game = new VerticalStackLayout
        {
            Spacing = 12,
            Children = { userName, myScore, NewHeading(Strings.Leaderboard), topThree, prizes, firstPrizeName, firstPrizeDesc, secondPrizeName, secondPrizeDesc, BuildHowToPlaySection() }
        };
        game.SetBinding(VisualElement.IsVisibleProperty, static (GamesAndPrizesViewModel vm) => vm.UserNotRegisteredMessage, converter: new IsTextNullConverter());

        var busy = new BusyIndicator();
        busy.SetBinding(BusyIndicator.IsBusyProperty, static (GamesAndPrizesViewModel vm) => vm.IsBusy);

        Content = new Grid
        {
            Children =
            {
                new ScrollView { Content = new VerticalStackLayout { Margin = new Thickness(20), Spacing = 12, Children = { message, game } } },
                busy
            }
        };
    }

    /// <summary>
    /// Heading size and weight are fixed here, not taken from resources.
    /// </summary>
    private static Label NewHeading(string text) => new() { Text = text, FontSize = 20, FontAttributes = FontAttributes.Bold };

    /// <summary>
    /// Labels fill the star column, and values sit in the auto column, as wide as the widest value.
    /// </summary>
    private static Grid NewPointsGrid() => new()
    {
        ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) },
        ColumnSpacing = 12,
        RowSpacing = 4
    };
}
