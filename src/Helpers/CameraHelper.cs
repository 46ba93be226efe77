using System.Collections;
using System.Globalization;
using EvdeTo.LocalizedResources;

namespace EvdeTo.Helpers;

/// <summary>
/// Camera and scanner device names as the user sees them: an internal name that is a string
/// resource key shows as its localized text; any other name shows as it is.
/// </summary>
public static class CameraHelper
{
    public static string ConvertInternalCameraNameToLocalizedName(string? internalName) =>
        string.IsNullOrEmpty(internalName) ? string.Empty : Strings.ResourceManager.GetString(internalName, Strings.Culture) ?? internalName;

    public static string ConvertLocalizedCameraNameToInternalName(string localizedName) =>
        Strings.ResourceManager.GetResourceSet(Strings.Culture ?? CultureInfo.CurrentUICulture, true, true)?.Cast<DictionaryEntry>()
            .FirstOrDefault(entry => Equals(entry.Value, localizedName)).Key as string ?? localizedName;
}
