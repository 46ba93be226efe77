namespace EvdeTo.Interfaces;

/// <summary>
/// Files kept in the app's local folder, and saving into the device Downloads folder.
/// </summary>
public interface ILocalFolder
{
    Task<string> SaveFileInLocalFolder(string fileName, Stream fileData);

    Task<bool> SaveFileInDownloadsFolder(string fileName, byte[] data);

    string GetLocalFolderFilePathForFile(string fileName);

    bool DoesMatchingFileExistInLocalFolder(string fileName);
}
