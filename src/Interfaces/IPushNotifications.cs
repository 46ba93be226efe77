namespace EvdeTo.Interfaces;

/// <summary>
/// Registers and unregisters this device for push notifications.
/// </summary>
public interface IPushNotifications
{
    Task<bool> RegisterForPushNotificationsAsync();

    Task<bool> UnregisterFromPushNotificationsAsync(string token);
}
