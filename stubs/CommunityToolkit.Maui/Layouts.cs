// Stand-in for CommunityToolkit.Maui's UniformItemsLayout: children laid out in wrapping rows.
namespace CommunityToolkit.Maui.Layouts;

public class UniformItemsLayout : FlexLayout
{
    public UniformItemsLayout() => Wrap = Microsoft.Maui.Layouts.FlexWrap.Wrap;
}
