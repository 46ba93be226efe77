/*
 * Holds one poll option's result for display: its caption, response count, share of all responses
 * and the pixel width of its result bar. The constructor and Update set the count, compute the
 * percentage, then derive the bar width from that percentage. Font sizes and text colour switch
 * between phone and larger devices. Errors are logged and swallowed rather than thrown.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Shared;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace EvdeTo.ViewModel.Event.Polls;

public partial class PollResponsesOptionViewModel : BaseViewModel
{
    #region Observed Properties

    [ObservableProperty]
    public partial string? Caption { get; set; }

    /// <summary>
    /// The caption below is computed from this value, so it must be re-announced whenever the
    /// percentage changes.
    /// </summary>
    [NotifyPropertyChangedFor(nameof(PercentageSelectedCaption))]
    [ObservableProperty]
    public partial double PercentageSelected { get; set; }

    [ObservableProperty]
    public partial int ResponseCountForOption { get; set; }

    [ObservableProperty]
    public partial double BarWidth { get; set; }

    #endregion Observed Properties

    #region Independent Properties
    public int SubTitleFontSize => DeviceInfo.Idiom == DeviceIdiom.Phone ? 18 : 22;
    public int AccentFontSize => DeviceInfo.Idiom == DeviceIdiom.Phone ? 16 : 22;
    public Color FontColor => DeviceInfo.Idiom == DeviceIdiom.Phone ? ResourceHelper.Get<Color>("TextColor") : ResourceHelper.Get<Color>("HiResTextColor");

    /// <summary>
    /// Null below 1%, so tiny shares show no label; F0 rounds, e.g. 33.33 becomes "33%".
    /// </summary>
    public string? PercentageSelectedCaption => PercentageSelected >= 1 ? $"{PercentageSelected:F0}%" : null;
    #endregion

    public PollResponsesOptionViewModel()
    {

    }

    public PollResponsesOptionViewModel(string caption, int responseCountForOption, int totalPollResponses, double windowWidth)
    {
        try
        {
            Caption = caption;
            ResponseCountForOption = responseCountForOption;
            PercentageSelected = CalculatePercentageSelected(responseCountForOption, totalPollResponses);
            BarWidth = CalculateBarWidth(PercentageSelected, windowWidth);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    public void Update(int responseCountForOption, int totalPollResponses, double windowWidth)
    {
        try
        {
            ResponseCountForOption = responseCountForOption;
            PercentageSelected = CalculatePercentageSelected(responseCountForOption, totalPollResponses);
            BarWidth = CalculateBarWidth(PercentageSelected, windowWidth);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    #region Helpers
    private static double CalculatePercentageSelected(int responseCountForOption, int totalPollResponses)
    {
        try
        {
            // A zero total gives 0 instead of dividing by zero; e.g. 1 of 3 responses gives 100 /
            // 3 = 33.33.
            return totalPollResponses == 0 ? 0 : (double)(responseCountForOption * 100) / totalPollResponses;
        }
        catch (Exception ex)
        {
            ex.LogException();
            return 0;
        }
    }

    private static double CalculateBarWidth(double percentageSelected, double windowWidth)
    {
        try
        {
            // The maximum width is 80% of the window, capped at 1000; a non-positive window width
            // falls back to the flyout page's width. E.g. 800 gives 640.
            var maxBarWidth = Convert.ToInt32(Math.Min((windowWidth <= 0 ? NavigationService.CurrentFlyoutPage!.Width : windowWidth) * .8, 1000));
            var iPercentageSelected = Convert.ToInt32(percentageSelected);
            // Under 1% draws a 5-pixel stub; otherwise the width is proportional but at least 50,
            // e.g. 640 * 33 / 100 = 211 by integer division.
            return iPercentageSelected < 1 ? 5 : Math.Max(maxBarWidth * iPercentageSelected / 100, 50);
        }
        catch (Exception ex)
        {
            ex.LogException();
            return 0;
        }
    }
    #endregion
}
