// Stand-in for CommunityToolkit.Maui's Popup and ShowPopupAsync: the popup is shown as a modal
// page over the caller, and the value it closes with is what ShowPopupAsync hands back.
namespace CommunityToolkit.Maui.Views;

public class Popup : ContentView
{
    TaskCompletionSource<object?> closed = new();
    ContentPage? host;
    INavigation? navigation;

    internal async Task<object?> ShowAsync(INavigation navigation)
    {
        closed = new();
        (host, this.navigation) = (new ContentPage { Content = this }, navigation);
        await navigation.PushModalAsync(host);
        return await closed.Task;
    }

    /// <summary>Closes the popup; the awaited ShowPopupAsync returns <paramref name="result"/>.</summary>
    public async Task CloseAsync(object? result = null)
    {
        if (navigation is { } nav && host != null && nav.ModalStack.LastOrDefault() == host)
            await nav.PopModalAsync();
        (host, navigation) = (null, null);
        closed.TrySetResult(result);
    }

    public void Close(object? result = null) => _ = CloseAsync(result);
}

/// <summary>A popup that closes with a <typeparamref name="TResult"/>.</summary>
public class Popup<TResult> : Popup
{
    public Task CloseAsync(TResult result) => base.CloseAsync(result);
}

public static class PopupExtensions
{
    public static async Task<TResult> ShowPopupAsync<TResult>(this Page page, Popup<TResult> popup) =>
        await popup.ShowAsync(page.Navigation) is TResult result ? result : default!;
}
