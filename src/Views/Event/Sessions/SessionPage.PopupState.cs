/*
 * Adds to the page a private nested class that holds no state.
 */
#nullable enable

using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Sessions;

public partial class SessionPage : BaseContentPage
{
    private sealed class PopupState
    {
        public PopupState()
        {
        }
    }
}
