/*
 * Builds, in code, the part of the games and prizes page that shows the third prize and the "how
 * to play" block, binding every label to a GamesAndPrizesViewModel through compiled lambda
 * bindings. The third prize labels and the how-to-play block are stacked together in one returned
 * layout. Inside that block a heading, an instructions label and a two-column points table are
 * added in that order. AddPointsRow fills the table one row per call, so each call appends the
 * next row.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui.Converters;
using EvdeTo.ViewModel.Event.GamesAndPrizes;
using TimeZoneConverter;
using Jolly.Eventleaf.Api.Models;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.GamesAndPrizes
{
    public partial class GamesAndPrizesPage : BaseContentPage
    {
        private View BuildHowToPlaySection()
        {
            // One converter instance serves every visibility binding; a null or empty string hides
            // its label instead of leaving a blank gap.
            var notEmpty = new IsStringNotNullOrEmptyConverter();

            // Third prize
            var thirdPrizeName = new Label { FontAttributes = FontAttributes.Bold };
            thirdPrizeName.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.ThirdPrizeName);
            thirdPrizeName.SetBinding(VisualElement.IsVisibleProperty, static (GamesAndPrizesViewModel vm) => vm.ThirdPrizeName, converter: notEmpty);

            var thirdPrizeDesc = new Label();
            thirdPrizeDesc.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.ThirdPrizeDesc);
            thirdPrizeDesc.SetBinding(VisualElement.IsVisibleProperty, static (GamesAndPrizesViewModel vm) => vm.ThirdPrizeDesc, converter: notEmpty);

            // How to play
            var howToPlay = new VerticalStackLayout { Spacing = 8 };
            howToPlay.SetBinding(VisualElement.IsVisibleProperty, static (GamesAndPrizesViewModel vm) => vm.ShowHowToPlaySection);
            // Sets the stack's own BindingContext to the view model it inherits, so its children
            // resolve their bindings against that same object.
            howToPlay.SetBinding(BindableObject.BindingContextProperty, static (GamesAndPrizesViewModel vm) => vm);

            var instructions = new Label();
            instructions.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.Instructions);
            instructions.SetBinding(VisualElement.IsVisibleProperty, static (GamesAndPrizesViewModel vm) => vm.Instructions, converter: notEmpty);

            // Points table
            var pointsTable = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) },
                ColumnSpacing = 12,
                RowSpacing = 4
            };
            // The table has its own visibility flag, so instructions can show without the table;
            // ShowHowToPlaySection still hides heading, instructions and table together.
            pointsTable.SetBinding(VisualElement.IsVisibleProperty, static (GamesAndPrizesViewModel vm) => vm.ShowPointsTable);

            var exhibitorsName = new Label();
            exhibitorsName.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.ExhibitorsDisplayName);
            var exhibitorPoints = new Label();
            exhibitorPoints.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.PointsPerUniqueExhibitorView);
            AddPointsRow(pointsTable, 0, exhibitorsName, exhibitorPoints);

            var sessionPoints = new Label();
            sessionPoints.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.PointsPerUniqueSessionView);
            // Sessions, polls, questions and surveys use fixed captions, while exhibitors,
            // speakers and sponsors take their captions from view-model display names.
            AddPointsRow(pointsTable, 1, new Label { Text = "Sessions" }, sessionPoints);

            var speakersName = new Label();
            speakersName.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.SpeakersDisplayName);
            var speakerPoints = new Label();
            speakerPoints.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.PointsPerUniqueSpeakerView);
            AddPointsRow(pointsTable, 2, speakersName, speakerPoints);

            var sponsorsName = new Label();
            sponsorsName.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.SponsorsDisplayName);
            var sponsorPoints = new Label();
            sponsorPoints.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.PointsPerUniqueSponsorView);
            AddPointsRow(pointsTable, 3, sponsorsName, sponsorPoints);

            var pollPoints = new Label();
            pollPoints.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.PointsPerPollAnswered);
            AddPointsRow(pointsTable, 4, new Label { Text = "Polls answered" }, pollPoints);

            var questionPoints = new Label();
            questionPoints.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.PointsPerQuestionAsked);
            AddPointsRow(pointsTable, 5, new Label { Text = "Questions asked" }, questionPoints);

            var surveyPoints = new Label();
            surveyPoints.SetBinding(Label.TextProperty, static (GamesAndPrizesViewModel vm) => vm.PointsPerSurveyCompleted);
            AddPointsRow(pointsTable, 6, new Label { Text = "Surveys completed" }, surveyPoints);

            // The order of these adds sets the vertical order: heading, then instructions, then
            // the table.
            howToPlay.Children.Add(NewHeading(LocalizedResources.Strings.HowToPlay));
            howToPlay.Children.Add(instructions);
            howToPlay.Children.Add(pointsTable);

            // The third prize labels sit outside the how-to-play stack, so ShowHowToPlaySection
            // does not hide them.
            return new VerticalStackLayout
            {
                Spacing = 12,
                Children = { thirdPrizeName, thirdPrizeDesc, howToPlay }
            };
        }

        /// <summary>
        /// Each call appends one auto-height row and puts the name in column 0 and the points in
        /// column 1. The calls above pass rows 0 to 6 in order, so after seven calls the table has
        /// seven rows, each matching its index.
        /// </summary>
        private static void AddPointsRow(Grid grid, int row, Label name, Label points)
        {
            grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            grid.Add(name, 0, row);
            grid.Add(points, 1, row);
        }
    }
}
