using EvdeTo.Views.Shared;

namespace EvdeTo.Views.Event.Sessions;

public partial class SessionPage : BaseContentPage
{
    
}
