namespace EvdeTo.Resources;

/// <summary>
/// Font Awesome glyphs (code points), shown as text in one of the FontAwesome fonts.
/// </summary>
public static class FontAwesomeGlyphs
{
    public const string Plus = "\uF067";
    public const string User = "\uF007";
    public const string UserCircle = "\uF2BD";
}
