/*
 * Builds the page's view model once, binds the page to it and hooks its error event, then reloads
 * data each time the page appears; exceptions in either step are logged instead of propagating.
 */
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.GamesAndPrizes;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.GamesAndPrizes;

public partial class GamesAndPrizesPage : BaseContentPage
{
    readonly GamesAndPrizesViewModel _viewModel;
    public GamesAndPrizesPage() : base(true)
    {
        try
        {
            InitializeComponent();

            // This single instance is reused, so every later appearance calls GetData on the same
            // view model.
            _viewModel = new GamesAndPrizesViewModel();
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            BindingContext = _viewModel;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
    protected override void OnAppearing()
    {
        try
        {
            base.OnAppearing();
            // This runs after the base handling on every appearance, not just the first, so data
            // is fetched again each time.
            _viewModel.GetData();

        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
