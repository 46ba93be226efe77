using EvdeTo.ViewModel;
using EvdeTo.ViewModel.Event.GamesAndPrizes;
using EvdeTo.Views.Product.List;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.GamesAndPrizes;

public partial class GamesAndPrizesPage : BaseContentPage
{
}
