namespace EvdeTo.Helpers;

/// <summary>
/// Keys of app resources read in code through ResourceHelper.
/// </summary>
public static class ResourceKey
{
    public const string GroupHeaderTextColor = nameof(GroupHeaderTextColor);
    public const string ListBackgroundColor = nameof(ListBackgroundColor);
    public const string ListSeparatorColor = nameof(ListSeparatorColor);
}
