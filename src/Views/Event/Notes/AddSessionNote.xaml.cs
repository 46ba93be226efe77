/*
 * Builds the view model for one session's note and binds the page to it. It wires the view model's
 * error event to this page's handler and forwards Save clicks to the view model, logging any
 * exceptions.
 */
using EvdeTo.Helpers.Extensions;
using EvdeTo.LocalizedResources;
using EvdeTo.ViewModel.Event.Notes;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Notes
{
    public partial class AddSessionNote : BaseContentPage
    {
        private readonly AddSessionNoteViewModel _viewModel;

        /// <summary>
        /// The session id, 0 by default, is passed unchanged to the view model.
        /// </summary>
        public AddSessionNote(int sessionId = 0) : base(true)
        {
            try
            {
                InitializeComponent();
                _viewModel = new AddSessionNoteViewModel(sessionId);

                // The handler is attached before binding, so the page hears errors raised from
                // then on.
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                BindingContext = _viewModel;
                Title = Strings.AddNote;
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void SaveButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // Any exception from saving is logged here and does not reach the caller.
                _viewModel.SaveSessionNotes();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
