using CommunityToolkit.Mvvm.Input;
using EvdeTo.ViewModel.Shared;

namespace EvdeTo.ViewModel.Event.Sessions;

/// <summary>
/// The registration options (tickets) one of which a session requires.
/// </summary>
public partial class RequiredOptionsForSessionViewModel : BaseViewModel
{
    public RequiredOptionsForSessionViewModel()
    {
    }

    public RequiredOptionsForSessionViewModel(List<string> requiredOptions)
    {
        RequiredOptions = requiredOptions;
    }

    public List<string> RequiredOptions { get; } = [];

    public event Action? NeedToClose;

    [RelayCommand]
    private void Close() => NeedToClose?.Invoke();
}
