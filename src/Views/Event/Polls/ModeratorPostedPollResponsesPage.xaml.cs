/*
 * XAML page listing a moderator's poll responses through its own view model, built from the
 * poll-detail view model and bound to the page. Size changes pass the new width to the view
 * model's Redraw. Appearing loads data with the last saved width and starts the view model's
 * timer, and disappearing stops it. Every handler logs exceptions instead of throwing.
 */
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Polls;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Polls;

public partial class ModeratorPostedPollResponsesPage : BaseContentPage
{
    /// <summary>
    /// Static, so all instances share the last size seen; it is 0 until the first size change.
    /// </summary>
    private static double _savedWidth;
    private static double _savedHeight;
    
    private readonly ModeratorPostedPollResponsesViewModel _viewModel;

    public ModeratorPostedPollResponsesPage(ModeratorPostedPollDetailViewModel pollDetailViewModel) : base(true)
    {
        try
        {
            InitializeComponent();

            _viewModel = new ModeratorPostedPollResponsesViewModel(pollDetailViewModel);
            BindingContext = _viewModel;
                
            SizeChanged += OnSizeChanged;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    private void OnSizeChanged(object? sender, EventArgs e)
    {
        try
        {
            // Changes under 0.1 in both dimensions are ignored, e.g. width 390.05 after 390 with
            // equal height skips Redraw.
            if (Math.Abs(Height - _savedHeight) < 0.1 && Math.Abs(Width - _savedWidth) < 0.1)
            {
                return;
            }

            _savedHeight = Height;
            _savedWidth = Width;

            _viewModel.Redraw(_savedWidth);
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
            
            // Null if the constructor threw before assigning it, since that exception was caught.
            if (_viewModel is null)
            {
                return;
            }

            _viewModel.GetData(_savedWidth);
            _viewModel.StartTimer();

        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    protected override void OnDisappearing()
    {
        try
        {
            base.OnDisappearing();
            
            if (_viewModel is null)
            {
                return;
            }
            
            _viewModel.StopTimer();
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }
}
