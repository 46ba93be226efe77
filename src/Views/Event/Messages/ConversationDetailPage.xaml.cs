using System.Linq;
using EvdeTo.Controls;
using EvdeTo.Helpers;
using EvdeTo.Helpers.Extensions;
using EvdeTo.Resources;
using EvdeTo.ViewModel.Event.Messages;
using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Messages
{
    public partial class ConversationDetailPage : BaseContentPage
    {
        private readonly ConversationDetailViewModel _viewModel;

        public ConversationDetailPage(string recipientEmail)
            : base(true)
        {
            try
            {
                InitializeComponent();

                _viewModel = new ConversationDetailViewModel(recipientEmail);
                _viewModel.ShowErrorMessageEvent += OnShowErrorMessage;
                _viewModel.ConversationChangedEvent += ScrollToFirstUnreadMessageOrLatestMessage;

                BindingContext = _viewModel;

                if (SelectedEventHelper.Instance.IsUserRegisteredForEvent())
                {
                    var openProfileToolBarItem = new ToolbarItem
                    {
                        Command = _viewModel.ShowUserProfileCommand,
                        IconImageSource = ToolbarHelper.GetFontImageSourceForToolBarItem(FontAwesomeGlyphs.UserCircle),
                        Priority = 0
                    };

                    ToolbarItems.Add(openProfileToolBarItem);
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private void ScrollToFirstUnreadMessageOrLatestMessage()
        {
            try
            {
                if (_viewModel.MessageList == null || _viewModel.MessageList.Count < 1)
                {
                    return;
                }

                MessageViewCellModel oldestUnreadMessage =
                    _viewModel.MessageList.FirstOrDefault(m =>
                        m.IsOutgoingMessage == false && m.Read == false);

                oldestUnreadMessage ??= _viewModel.MessageList[^1];

                if (oldestUnreadMessage != null)
                {
                    MessageCollectionView.ScrollTo(oldestUnreadMessage, null, ScrollToPosition.End, false);
                }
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

                _viewModel.GetData();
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
                _viewModel.StopTimer();

                base.OnDisappearing();
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }

        private async void SendMessage(object sender, EventArgs e)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(_viewModel.NewMessageText))
                    return;

                await _viewModel.SendMessageCommand.ExecuteAsync(null);
            }
            catch (Exception ex)
            {
                ex.LogException();
            }
        }
    }
}
