namespace EvdeTo.ViewModel.Shared;

/// <summary>
/// One photo shown full size, with its title as the page title.
/// </summary>
public class PhotoViewModel : BaseViewModel
{
    public string? Title { get; set; }

    public string? PhotoUrl { get; set; }
}
