/*
 * Supplies a DataTemplate that produces GroupHeaderCell content.
 */
using EvdeTo.Controls;
using EvdeTo.Views.Shared;
using Microsoft.Maui.Controls;

namespace EvdeTo.Views.MyEvents;

public partial class MyEventsPage : BaseContentPage
{
    private static DataTemplate CreateGroupHeaderTemplate()
    {
        // The factory lambda runs once per template use, so each header gets a fresh cell.
        return new DataTemplate(() => new GroupHeaderCell());
    }
}
