/*
 * Supplies a DataTemplate whose factory creates a new GroupHeaderCell each time content is
 * created.
 */
using EvdeTo.Controls;
using EvdeTo.Views.Shared;
using Microsoft.Maui.Controls;

namespace EvdeTo.Views.MyEvents {
	public partial class MyEventsPage : BaseContentPage {
		private static DataTemplate CreateGroupHeaderTemplate() {
			return new DataTemplate(() => new GroupHeaderCell());
		}
	}
}
