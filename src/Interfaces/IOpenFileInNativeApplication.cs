namespace EvdeTo.Interfaces;

/// <summary>
/// Opens a file in the app of the device that handles it.
/// </summary>
public interface IOpenFileInNativeApplication
{
    Task<bool> OpenFileInNativeApplication(string fileUri);
}
