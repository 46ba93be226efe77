using Jolly.Eventleaf.Api.Models.Guide;

namespace EvdeTo.ViewModel.Event.GamesAndPrizes;

/// <summary>
/// One player's row in the game scores.
/// </summary>
public class GameScoreListItemViewModel(GameScoresListItemModel model)
{
    public string Name { get; } = $"{model.FirstName} {model.LastName}".Trim();

    public int Score { get; } = model.Score;
}
