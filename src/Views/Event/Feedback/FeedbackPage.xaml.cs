/*
 * Builds the feedback form page for one session. The constructor creates the view model,
 * subscribes to its three events, asks it to load data and then binds it. When the view model
 * signals a form change, each form element becomes a matching control appended to the vertical
 * stack in list order. When it asks to scroll to an element, the page finds that element's control
 * and scrolls to just above it. The constructor and both handlers log exceptions and swallow them.
 */
using System;
using System.Linq;
using EvdeTo.Controls.DataFormElements;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.ViewModel.Event.Feedback;
using EvdeTo.Views.Shared;
using Jolly.Eventleaf.Api.Models.Common.FormElements;

namespace EvdeTo.Views.Event.Feedback
{
    public partial class FeedbackPage  : BaseContentPage
    {
        /// <summary>
        /// Created in the constructor; stays null if InitializeComponent throws first.
        /// </summary>
        private readonly FeedbackViewModel _viewModel;

        public FeedbackPage(int sessionId, string sessionTitle)
            : base(true)
        {
            try
            {
                // Handlers are attached before GetData so that no event raised during loading,
                // even synchronously, is missed.
                InitializeComponent();
                _viewModel = new FeedbackViewModel(sessionId, sessionTitle);
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                _viewModel.FeedbackFormChangedEvent += OnFeedbackFormChanged;
                _viewModel.ScrollToElementEvent += OnScrollToElement;

                _viewModel.GetData();

                BindingContext = _viewModel;
            }
            catch (Exception ex)
            {
                // A failure here is only logged, so the page still exists but may have no view
                // model or handlers.
                ex.LogException();
            }
        }

        private void OnScrollToElement(object sender, EventArgs<Guid?> elementId)
        {
            try
            {
                // Only a missing args object returns here; a null Value still reaches the search
                // below.
                if (elementId == null) return;

                // Only children implementing IHasElementGuid are searched, and with duplicate ids
                // the first added control wins.
                var matchingFormElement = FeedbackFormVerticalStackLayout.Children
                    .OfType<IHasElementGuid>()
                    .FirstOrDefault(m => m.ElementId == elementId.Value);
                // The match must also be a ContentView to have a Y position; otherwise nothing
                // scrolls.
                if (matchingFormElement is not Microsoft.Maui.Controls.ContentView matchingView) return;
                var scrollY = matchingView.Y ;
                // The 30-unit offset leaves space above the element: Y = 400 scrolls to 370, while
                // Y = 10 asks for -20.
                FeedbackPageScrollView.ScrollToAsync(0, scrollY - 30, true);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void OnFeedbackFormChanged()
        {
            try
            {
                // With no form loaded, the stack is left unchanged.
                if (_viewModel.FeedbackForm == null) return;

                // Controls are appended in the form's order, and the stack is not cleared first.
                foreach (var formElement in _viewModel.FeedbackForm)
                {
                    // Null entries are skipped without adding anything.
                    if (formElement == null) continue;

                    // Each case passes the payload property that belongs to its element type; a
                    // type with no case adds no control.
                    switch (formElement.ElementType)
                    {
                        case MobileFormElementType.Heading:
                            FeedbackFormVerticalStackLayout.Children.Add(new HeadingControl(formElement.MobileHeadingFormElement));
                            break;

                        case MobileFormElementType.SelectionBreak:
                            FeedbackFormVerticalStackLayout.Children.Add(new SelectionBreakControl(formElement.MobileSelectionBreakFormElement));
                            break;

                        case MobileFormElementType.ShortText:
                            FeedbackFormVerticalStackLayout.Children.Add(new ShortTextControl(formElement.MobileShortTextFormElement));
                            break;

                        case MobileFormElementType.LongText:
                            FeedbackFormVerticalStackLayout.Children.Add(new LongTextControl(formElement.MobileLongTextFormElement));
                            break;

                        case MobileFormElementType.Date:
                            FeedbackFormVerticalStackLayout.Children.Add(new DateControl(formElement.MobileDateFormElement));
                            break;

                        case MobileFormElementType.DateTime:
                            FeedbackFormVerticalStackLayout.Children.Add(new DateTimeControl(formElement.MobileDateTimeFormElement));
                            break;

                        case MobileFormElementType.Slider:
                            FeedbackFormVerticalStackLayout.Children.Add(new SliderControl(formElement.MobileSliderFormElement));
                            break;

                        case MobileFormElementType.DropDown:
                            FeedbackFormVerticalStackLayout.Children.Add(new DropDownListControl(formElement.MobileDropDownListFormElement));
                            break;

                        case MobileFormElementType.SingleCheckbox:
                            FeedbackFormVerticalStackLayout.Children.Add(new SingleCheckBoxControl(formElement.MobileSingleCheckboxFormElement));
                            break;

                        case MobileFormElementType.MultiSelectCheckbox:
                            FeedbackFormVerticalStackLayout.Children.Add(new MultiSelectCheckBoxControl(formElement.MobileMultiSelectCheckboxFormElement));
                            break;

                        case MobileFormElementType.RadioButton:
                            FeedbackFormVerticalStackLayout.Children.Add(new RadioButtonControl(formElement.MobileRadioButtonFormElement));
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop, and controls added before it stay on the page.
                ex.LogException();
            }
        }
    }
}
