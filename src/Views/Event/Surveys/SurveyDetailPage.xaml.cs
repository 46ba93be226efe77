/*
 * Shows one survey. The constructor creates a view model for the given survey id, subscribes to
 * its three events and only then starts loading. Form elements reported by the view model are
 * turned into matching controls and appended to the page's stack layout. Scroll requests are
 * resolved by finding the appended control that carries the requested element id. Every handler
 * logs and swallows its own exceptions.
 */
using EvdeTo.Controls.DataFormElements;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Surveys;
using Jolly.Eventleaf.Api.Models.Common.FormElements;

namespace EvdeTo.Views.Event.Surveys;

public partial class SurveyDetailPage
{
    private readonly SurveyDetailViewModel _viewModel;

    /// <summary>
    /// Any exception during setup is logged and the page is still returned, possibly without a view
    /// model or binding context.
    /// </summary>
    public SurveyDetailPage(int surveyId) : base(true)
    {
        try
        {
            InitializeComponent();

            _viewModel = new SurveyDetailViewModel(surveyId);
            // Handlers are attached before GetData so that events the view model raises while
            // loading are not missed.
            _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
            _viewModel.SurveyFormChangedEvent += OnSurveyFormChanged;
            _viewModel.ScrollToElementEvent += OnScrollToElement;
            _viewModel.GetData();

            BindingContext = _viewModel;
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    #region Event

    /// <summary>
    /// Looks up the target among the stack layout's children by their element id. It does nothing
    /// if the argument object is null, or if no child matches and is a ContentView.
    /// </summary>
    private void OnScrollToElement(object? sender, Helpers.EventArgs<Guid?> elementId)
    {
        try
        {
            if (elementId == null)
                return;

            var elementInForm = SurveyFormStackLayout.Children.OfType<IHasElementGuid>().FirstOrDefault(m => m.ElementId == elementId.Value) as ContentView;
            if (elementInForm == null)
                return;

            // The control's Y is relative to the stack layout, so an element at Y 400 scrolls to
            // 370.
            var y = elementInForm.Y - 30; // Some padding.
            // This is started without awaiting, so the handler returns before the animation
            // finishes.
            SurveyDetailPageScrollView.ScrollToAsync(0, y, true);
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    /// <summary>
    /// Walks the view model's form elements in order and appends one control per element. Each
    /// control gets the element-type-specific model property that matches its ElementType, so
    /// on-screen order follows list order.
    /// </summary>
    private void OnSurveyFormChanged()
    {
        try
        {
            if (_viewModel.SurveyForm == null) return;

            foreach (var form in _viewModel.SurveyForm)
            {
                if (form == null)
                    continue;

                switch (form.ElementType)
                {
                    case MobileFormElementType.HeadingField:
                        SurveyFormStackLayout.Children.Add(
                            new HeadingControl(form.MobileHeadingFormElement));
                        break;
                    case MobileFormElementType.SelectionBreakField:
                        SurveyFormStackLayout.Children.Add(
                            new SelectionBreakControl(form.MobileSelectionBreakFormElement));
                        break;
                    case MobileFormElementType.ShortText:
                        SurveyFormStackLayout.Children.Add(
                            new ShortTextControl(form.MobileShortTextFormElement));
                        break;
                    case MobileFormElementType.LongText:
                        SurveyFormStackLayout.Children.Add(
                            new LongTextControl(form.MobileLongTextFormElement));
                        break;
                    case MobileFormElementType.Date:
                        SurveyFormStackLayout.Children.Add(
                            new DateControl(form.MobileDateFormElement));
                        break;
                    case MobileFormElementType.DateTime:
                        SurveyFormStackLayout.Children.Add(
                            new DateTimeControl(form.MobileDateTimeFormElement));
                        break;
                    case MobileFormElementType.DropDownList:
                        SurveyFormStackLayout.Children.Add(
                            new DropDownListControl(form.MobileDropDownListFormElement));
                        break;
                    case MobileFormElementType.SingleCheckbox:
                        SurveyFormStackLayout.Children.Add(
                            new SingleCheckBoxControl(form.MobileSingleCheckboxFormElement));
                        break;
                    case MobileFormElementType.MultiSelectCheckboxes:
                        SurveyFormStackLayout.Children.Add(
                            new MultiSelectCheckBoxControl(form.MobileMultiSelectCheckboxFormElement));
                        break;
                    case MobileFormElementType.RadioButtons:
                        SurveyFormStackLayout.Children.Add(
                            new RadioButtonControl(form.MobileRadioButtonFormElement));
                        break;
                    case MobileFormElementType.RateSlider:
                        SurveyFormStackLayout.Children.Add(
                            new SliderControl(form.MobileSliderFormElement));
                        break;
                    // Element types without a matching control are skipped and do not appear on
                    // the page.
                    default:
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            ex.LogException();
        }
    }

    #endregion Event
}
