/*
 * Adds to SessionPage a private sealed nested class that has no fields and whose only constructor
 * is empty.
 */
using System.Collections.Immutable;
using System.Text.Json;
using CommunityToolkit.Mvvm.Messaging;
using EvdeTo.Views.Shared;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;

namespace EvdeTo.Views.Event.Sessions
{
	public partial class SessionPage : BaseContentPage
	{
		private sealed class PresentItem
		{
			public PresentItem()
			{
			}

		}
	}
}
