/*
 * Builds a toolbar icon from a single glyph of the FontAwesome6ProSolid font family, coloured and
 * sized from the app resources "HyperlinkColor" and "ToolbarItemFontSize"; it returns null instead
 * of throwing when a lookup fails.
 */
using EvdeTo.Helpers.Extensions;

namespace EvdeTo.Helpers
{
    public static class ToolbarHelper
    {
        public static FontImageSource GetFontImageSourceForToolBarItem(string fontAwesomeGlyph)
        {
            try
            {
                return new FontImageSource
                {
                    Glyph = fontAwesomeGlyph,
                    Color = ResourceHelper.Get<Color>("HyperlinkColor"),
                    FontFamily = "FontAwesome6ProSolid",
                    Size = ResourceHelper.Get<double>("ToolbarItemFontSize")
                };
            }
            catch (Exception ex)
            {
                ex.LogException();
                return null;
            }
        }
    }
}
